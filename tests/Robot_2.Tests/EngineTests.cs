/*
 * Tests BelreRo's text and texture animation and the Quad hit nodes, each test taking its
 * GraphicsDevice and content from a GameRun. The first test moves four modifiers through an
 * AnimationEngine in millisecond steps, checks the halfway and end values, then renders the text
 * to a target and searches its pixels for the expected colours. The second steps a three-frame
 * TextureAnimation and reads single pixels through Drawn, whose back-to-front sort lets layer
 * depth decide which sprite shows. The third builds quads on an Arm1, checks projected hit-line
 * vertices against hand-worked numbers, and fills and empties a QuadPool.
 */
using System;
using System.Linq;
using BelreRo;
using BelreRo.Modifyers;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace Robot_2.Tests
{
    /// <summary>BelreRo's text and texture animation, and the Quad collision nodes.</summary>
    public class EngineTests
    {
        [Fact]
        public void Modifiers_turn_move_scale_and_colour_the_text_over_time_and_it_renders()
        {
            using (GameRun run = new GameRun())
            {
                SpriteFont font = run.Game.Content.Load<SpriteFont>("fonts/largegobbledegook");
                TextAnimation text = new TextAnimation(font, "Robot", new Vector2(10, 10));
                AnimationEngine engine = new AnimationEngine();
                engine.Add(text);
                engine.Add(new ModifyerRotation(text, 0.5f, 0, 1000, ModifyerEffects.None));
                engine.Add(new ModifyerMovement(text, new Vector2(100, 50), 0, 1000, ModifyerEffects.None));
                engine.Add(new ModifyerScale(text, 2, 0, 1000, ModifyerEffects.None));
                engine.Add(new ModifyerColor(text, Color.Red, 0, 1000, 2, ModifyerEffects.None));

                // Five steps of 100 ms reach 500 of the 1000 ms span, so each value must lie
                // strictly between its start and end: rotation between 0 and 0.5, and scale
                // between 1 and 2.
                for (int i = 0; i < 5; i++)
                    engine.Update(100);
                Assert.InRange(text._Text_Animation[0]._Rot, 0.01f, 0.49f);
                Assert.InRange(text._Text_Animation[4].Scale, 1.01f, 1.99f);
                // Halfway, the test expects character 2 to have begun changing colour while
                // character 1 is still white.
                Assert.NotEqual(Color.White, text._Text_Animation[2].Colour);
                Assert.Equal(Color.White, text._Text_Animation[1].Colour);

                // Five more steps make 1000 ms, the whole span, so every character must sit
                // exactly on rotation 0.5 and scale 2, and the text on (100, 50).
                for (int i = 0; i < 5; i++)
                    engine.Update(100);
                Assert.All(text._Text_Animation, u => Assert.Equal(0.5f, u._Rot));
                Assert.All(text._Text_Animation, u => Assert.Equal(2f, u.Scale));
                Assert.Equal(new Vector2(100, 50), text._Pos);
                Assert.Equal(Color.Red, text._Text_Animation[2].Colour);

                // One that frames do not divide ends too, on its end value.
                engine.Add(new ModifyerScale(text, 3, 0, 1000, ModifyerEffects.None));
                // 70 steps of 16 ms make 1120 ms, and 1000 ms would be 62.5 steps, so the last
                // step overshoots the span and the scale must still stop at exactly 3.
                for (int i = 0; i < 70; i++)
                    engine.Update(16);
                Assert.All(text._Text_Animation, u => Assert.Equal(3f, u.Scale));

                GraphicsDevice device = run.Game.GraphicsDevice;
                using (RenderTarget2D target = new RenderTarget2D(device, 640, 360))
                {
                    SpriteBatch batch = new SpriteBatch(device);
                    device.SetRenderTarget(target);
                    device.Clear(Color.Transparent);
                    batch.Begin();
                    engine.Render(ref batch);
                    batch.End();
                    device.SetRenderTarget(null);
                    Color[] pixels = new Color[640 * 360];
                    target.GetData(pixels);
                    // The target was cleared to transparent, so every opaque pixel comes from the
                    // text: the test expects a strong red one, a near-white one and an opaque one
                    // with little red or green.
                    Assert.Contains(pixels, p => p.R > 200 && p.G < 50 && p.A > 200);
                    Assert.Contains(pixels, p => p.R > 200 && p.G > 200 && p.B > 200);
                    Assert.Contains(pixels, p => p.A > 200 && p.R < 30 && p.G < 30);
                }
            }
        }

        [Fact]
        public void Texture_animations_show_the_frame_they_are_set_to_at_the_depth_asked()
        {
            using (GameRun run = new GameRun())
            {
                GraphicsDevice device = run.Game.GraphicsDevice;
                // One pixel per frame (red, lime, blue) lets the colour at the origin tell which
                // frame is drawn.
                Texture2D sheet = new Texture2D(device, 3, 1);
                sheet.SetData(new[] { Color.Red, Color.Lime, Color.Blue });
                TextureAnimation animation = new TextureAnimation(sheet, 3, 100);
                Action<SpriteBatch> plain = b => animation.Draw(ref b, Vector2.Zero, Color.White);

                // After 60 ms and a switch to reverse order, the test expects the last frame
                // (blue) to be drawn, and a further 60 ms to leave CurrentFrame at 2.
                animation.Update(60);
                animation.SetRenderProcedure(AnimationOrder.Reverse, true);
                Assert.Equal(Color.Blue, Drawn(device, plain));
                animation.Update(60);
                Assert.Equal(2, animation.CurrentFrame);

                // Once paused, SetFrame(1) must show the middle pixel, lime.
                animation.Pause();
                animation.SetFrame(1);
                Assert.Equal(Color.Lime, Drawn(device, plain));

                // Drawn at depth 1, behind a sprite at 0.5, by every overload that takes a depth.
                Texture2D white = new Texture2D(device, 1, 1);
                white.SetData(new[] { Color.White });
                // With Drawn's BackToFront sort, a sprite at depth 1 is drawn before the white one
                // at 0.5, so white shows. An overload that dropped the depth would draw lime on
                // top and fail.
                Action<SpriteBatch>[] behind =
                {
                    b => animation.Draw(ref b, Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 1),
                    b => animation.Draw(0, ref b, Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 1),
                    b => animation.Draw(0, ref b, Vector2.Zero, Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 1),
                    b => animation.Draw(ref b, Vector2.Zero, Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 1),
                    b => animation.Draw(ref b, Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 1, Vector2.Zero),
                };
                foreach (Action<SpriteBatch> draw in behind)
                    Assert.Equal(Color.White, Drawn(device, b => { b.Draw(white, Vector2.Zero, null, Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0.5f); draw(b); }));
            }
        }

        /// <summary>The one pixel at the origin after the draw, sorted back to front.</summary>
        static Color Drawn(GraphicsDevice device, Action<SpriteBatch> draw)
        {
            // A 1x1 target makes GetData read exactly the origin pixel, and clearing it to black
            // makes an empty draw show as black.
            using (RenderTarget2D target = new RenderTarget2D(device, 1, 1))
            using (SpriteBatch batch = new SpriteBatch(device))
            {
                device.SetRenderTarget(target);
                device.Clear(Color.Black);
                // PointClamp samples the 3x1 sheet without blending neighbouring frames, so a
                // frame gives its exact colour.
                batch.Begin(SpriteSortMode.BackToFront, null, SamplerState.PointClamp);
                draw(batch);
                batch.End();
                device.SetRenderTarget(null);
                Color[] pixel = new Color[1];
                target.GetData(pixel);
                return pixel[0];
            }
        }

        [Fact]
        public void Quad_nodes_are_built_on_the_device_and_hit_lines_are_projected()
        {
            using (GameRun run = new GameRun())
            {
                Arm1 arm = new Arm1(run.Game.GraphicsDevice);
                // The third argument becomes Layer, as the pool check at the end reads 2 and 3.
                // The bare quad, built with false, has only null nodes.
                Quad quad = new Quad(arm, true, 2, 17);
                Assert.All(quad.Nodes, n => Assert.Same(run.Game.GraphicsDevice, n.basicEffect.GraphicsDevice));
                Quad bare = new Quad(arm, false, 3, 0);
                Assert.All(bare.Nodes, n => Assert.Null(n));
                Assert.Equal(new Vector2(320, 200), bare.mainvector);

                HitNodes node = quad.Nodes[0];
                node.Cord = new Vector2(640, 0);
                arm.Camera.Position = new Vector2(320, 0);
                arm.Trasition_Zoom_Matrix = Matrix.CreateScale(0.5f);
                node.DrawHitRect(new Player());
                // x: (640 - 320) * 0.5 = 160 px of 1280; y: 45 * 16 * 0.5 = 360 px of 720.
                Assert.Equal(-0.75f, node.TestLine[45].Position.X, 4);
                // In clip space, x is pixel / 1280 * 2 - 1, so 160 px gives -0.75. y is 1 - pixel
                // / 720 * 2, so 360 px gives 0, and vertex 0, at 0 px, gives 1.
                Assert.Equal(0f, node.TestLine[45].Position.Y, 4);
                Assert.Equal(1f, node.TestLine[0].Position.Y, 4);

                // With Cord at zero, x would be (0 - 320) * 0.5 = -160 px, or -1.25 in clip space.
                // The test instead expects TexNo 8 to leave the line at -0.75.
                node.TexNo = 8;
                node.Cord = Vector2.Zero;
                node.DrawHitRect(new Player());
                Assert.Equal(-0.75f, node.TestLine[45].Position.X, 4);

                // The pool indexes quads in the order they are added, and Clear leaves it empty.
                QuadPool pool = new QuadPool();
                pool.AddQuad(quad);
                pool.AddQuad(bare);
                Assert.Same(bare, pool[1]);
                Assert.Equal(new[] { 2, 3 }, pool.Select(q => q.Layer));
                pool.Clear();
                Assert.Empty(pool);
            }
        }
    }
}
