/*
 * Animates, plays and draws a lava surface that climbs the level as its vertical position, Height,
 * shrinks on every update. Update works out a per-update rise, PixelsThisUpdate, from the current
 * Height; other objects read it to move with the lava. Update then advances both sprite animations
 * and keeps a looped sound playing. DrawTop and the camera-relative Draw render separate layers of
 * the same surface at fixed offsets from Height. The Pos overload draws every layer at once
 * without a camera, and the Reset overloads move the surface back down.
 */
#region Using Statements
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;

using BelreRo;
#endregion
namespace Robot_2
{
    public class LavaClass
    {
        public TextureAnimation Sprite;
        /// <summary>
        /// Loaded from the same sheet as Sprite but set to render its frames in reverse order, so
        /// the rows drawn with it in Draw animate opposite to the forward rows.
        /// </summary>
        public TextureAnimation ReversSprite;
        /// <summary>
        /// Fill texture drawn under the animated rows as a 1280 by 1280 block.
        /// </summary>
        public Texture2D Below;
        /// <summary>
        /// Starts at the bottom of the level, TileClass.TileSize * TileClass.VerTiles.
        /// </summary>
        public float Height = TileClass.TileSize * TileClass.VerTiles;
        /// <summary>
        /// Divisor of dt, not a rate: a larger value means a slower rise. Update recomputes it
        /// every call, so the 33 here matters only before the first call.
        /// </summary>
        public float speed = 33;
        /// <summary>
        /// Divides speed, so values above 1 make the lava rise faster and values below 1 slower.
        /// With 0, speed becomes infinite for a positive Height and PixelsThisUpdate becomes 0.
        /// </summary>
        public float SpeedModifyer = 1;
        /// <summary>
        /// Pixels risen in the latest Update, kept so other objects can move at the lava's pace.
        /// </summary>
        public float PixelsThisUpdate;
        /// <summary>
        /// Looped instance created once in the constructor and started again by Update whenever it
        /// is not playing.
        /// </summary>
        public SoundEffectInstance LavaSound;
        /// <summary>
        /// Loads every asset through the given ContentManager, so the content pipeline must be
        /// ready before construction.
        /// </summary>
        public LavaClass(ContentManager Content)
        {
            Sprite = new BelreRo.TextureAnimation(Content.Load<Texture2D>("imgs\\background\\lava spritesheet"),6, 100);
            Sprite.Looped = true;
            ReversSprite = new TextureAnimation(Content.Load<Texture2D>("imgs\\background\\lava spritesheet"), 6, 100);
            ReversSprite.Looped = true;
            ReversSprite.SetRenderProcedure(AnimationOrder.Reverse, true);
            Below = Content.Load<Texture2D>("imgs\\background\\underlava");
            LavaSound = Content.Load<SoundEffect>("audio\\effects\\lava").CreateInstance();
            LavaSound.IsLooped = true;
            LavaSound.Volume = 0.2f;
        }
        /// <summary>
        /// dt is passed by ref but only read.
        /// </summary>
        public void Update(ref float dt)
        {
            // Speed scales with how far down the surface is. With TileSize 50 and VerTiles 1000
            // the bottom is 50000, so Height 50000 gives 33 and Height 25000 gives 16.5 when
            // SpeedModifyer is 1. Lower Height means a smaller divisor and a faster rise.
            speed = 33*(Height/(TileClass.TileSize * TileClass.VerTiles))/SpeedModifyer;
            // The floor stops the divisor from approaching zero near the top, so the fastest rise
            // outside the band below is dt / 6.5 per update.
            if (speed < 6.5f)
                speed = 6.5f;

            // Between Height 41900 and 44000 (bottom minus 8100 and minus 6000) the divisor is
            // halved, doubling the rise. At Height 43000 speed is 28.38, so dt 16.666 rises about
            // 1.17 px instead of 0.59.
            if (Height > (TileClass.TileSize * TileClass.VerTiles) - 8100 && Height < (TileClass.TileSize * TileClass.VerTiles) - 6000)
                PixelsThisUpdate = dt / (speed/2);
            else
                PixelsThisUpdate = dt / speed;
            // Subtracting moves the surface up the screen. The arm reads PixelsThisUpdate
            // afterwards to rise at the same rate, so it must be set before Height changes.
            Height -= PixelsThisUpdate;
            Sprite.Update(dt);
            ReversSprite.Update(dt);
            // Checking State before Play restarts the loop if it has stopped, without calling Play
            // again while it is still playing.
            if (LavaSound.State != SoundState.Playing)
                LavaSound.Play();
        }
        /// <summary>
        /// Draws only the front row: eleven forward copies 128 px apart from x 0 to 1280, 30 px
        /// above Height, offset by the camera.
        /// </summary>
        public void DrawTop(ref SpriteBatch sb, ref Vector2 cam, Color C)
        {
            Sprite.Draw(ref sb, new Vector2(0, Height - 30) - cam, C);
            Sprite.Draw(ref sb, new Vector2(128, Height - 30) - cam, C);
            Sprite.Draw(ref sb, new Vector2(256, Height - 30) - cam, C);
            Sprite.Draw(ref sb, new Vector2(384, Height - 30) - cam, C);
            Sprite.Draw(ref sb, new Vector2(512, Height - 30) - cam, C);
            Sprite.Draw(ref sb, new Vector2(640, Height - 30) - cam, C);
            Sprite.Draw(ref sb, new Vector2(768, Height - 30) - cam, C);
            Sprite.Draw(ref sb, new Vector2(896, Height - 30) - cam, C);
            Sprite.Draw(ref sb, new Vector2(1024, Height - 30) - cam, C);
            Sprite.Draw(ref sb, new Vector2(1152, Height - 30) - cam, C);
            Sprite.Draw(ref sb, new Vector2(1280, Height - 30) - cam, C);
        }
        /// <summary>
        /// Draws the layers behind the front row: a reversed row 5 px above Height, then a forward
        /// row 20 px below Height, shifted 64 px so its copies fall between the others, then the
        /// fill 84 px below Height.
        /// </summary>
        public void Draw(ref SpriteBatch sb, ref Vector2 cam, Color C)
        {
            ReversSprite.Draw(ref sb, new Vector2(0, Height + 25 - 30) - cam, C);
            ReversSprite.Draw(ref sb, new Vector2(128, Height + 25 - 30) - cam, C);
            ReversSprite.Draw(ref sb, new Vector2(256, Height + 25 - 30) - cam, C);
            ReversSprite.Draw(ref sb, new Vector2(384, Height + 25 - 30) - cam, C);
            ReversSprite.Draw(ref sb, new Vector2(512, Height + 25 - 30) - cam, C);
            ReversSprite.Draw(ref sb, new Vector2(640, Height + 25 - 30) - cam, C);
            ReversSprite.Draw(ref sb, new Vector2(768, Height + 25 - 30) - cam, C);
            ReversSprite.Draw(ref sb, new Vector2(896, Height + 25 - 30) - cam, C);
            ReversSprite.Draw(ref sb, new Vector2(1024, Height + 25 - 30) - cam, C);
            ReversSprite.Draw(ref sb, new Vector2(1152, Height + 25 - 30) - cam, C);
            ReversSprite.Draw(ref sb, new Vector2(1280, Height + 25 - 30) - cam, C);

            Sprite.Draw(ref sb, new Vector2(-64, Height + 50 - 30) - cam, C);
            Sprite.Draw(ref sb, new Vector2(64, Height + 50 - 30) - cam, C);
            Sprite.Draw(ref sb, new Vector2(192, Height + 50 - 30) - cam, C);
            Sprite.Draw(ref sb, new Vector2(320, Height + 50 - 30) - cam, C);
            Sprite.Draw(ref sb, new Vector2(448, Height + 50 - 30) - cam, C);
            Sprite.Draw(ref sb, new Vector2(576, Height + 50 - 30) - cam, C);
            Sprite.Draw(ref sb, new Vector2(704, Height + 50 - 30) - cam, C);
            Sprite.Draw(ref sb, new Vector2(832, Height + 50 - 30) - cam, C);
            Sprite.Draw(ref sb, new Vector2(960, Height + 50 - 30) - cam, C);
            Sprite.Draw(ref sb, new Vector2(1088, Height + 50 - 30) - cam, C);
            Sprite.Draw(ref sb, new Vector2(1216, Height + 50 - 30) - cam, C);
            Sprite.Draw(ref sb, new Vector2(1344, Height + 50 - 30) - cam, C);
            // Only cam.Y is subtracted, so the fill does not move horizontally. The float y is
            // truncated to int for the Rectangle.
            sb.Draw(Below, new Rectangle(0, (int)(Height + 114 - 30 - cam.Y), 1280, 1280), C);
        }
        /// <summary>
        /// Screen-space version that draws all three rows and the fill with a white tint. Only
        /// Pos.Y is used, and the layers keep the same relative spacing as DrawTop plus Draw (0,
        /// 25, 50 and 114).
        /// </summary>
        public void Draw(ref SpriteBatch sb, Vector2 Pos)
        {
            Sprite.Draw(ref sb, new Vector2(0, Pos.Y), Color.White);
            Sprite.Draw(ref sb, new Vector2(128, Pos.Y), Color.White);
            Sprite.Draw(ref sb, new Vector2(256, Pos.Y), Color.White);
            Sprite.Draw(ref sb, new Vector2(384, Pos.Y), Color.White);
            Sprite.Draw(ref sb, new Vector2(512, Pos.Y), Color.White);
            Sprite.Draw(ref sb, new Vector2(640, Pos.Y), Color.White);
            Sprite.Draw(ref sb, new Vector2(768, Pos.Y), Color.White);
            Sprite.Draw(ref sb, new Vector2(896, Pos.Y), Color.White);
            Sprite.Draw(ref sb, new Vector2(1024, Pos.Y), Color.White);
            Sprite.Draw(ref sb, new Vector2(1152, Pos.Y), Color.White);
            Sprite.Draw(ref sb, new Vector2(1280, Pos.Y), Color.White);

            ReversSprite.Draw(ref sb, new Vector2(0, Pos.Y + 25), Color.White);
            ReversSprite.Draw(ref sb, new Vector2(128, Pos.Y + 25), Color.White);
            ReversSprite.Draw(ref sb, new Vector2(256, Pos.Y + 25), Color.White);
            ReversSprite.Draw(ref sb, new Vector2(384, Pos.Y + 25), Color.White);
            ReversSprite.Draw(ref sb, new Vector2(512, Pos.Y + 25), Color.White);
            ReversSprite.Draw(ref sb, new Vector2(640, Pos.Y + 25), Color.White);
            ReversSprite.Draw(ref sb, new Vector2(768, Pos.Y + 25), Color.White);
            ReversSprite.Draw(ref sb, new Vector2(896, Pos.Y + 25), Color.White);
            ReversSprite.Draw(ref sb, new Vector2(1024, Pos.Y + 25), Color.White);
            ReversSprite.Draw(ref sb, new Vector2(1152, Pos.Y + 25), Color.White);
            ReversSprite.Draw(ref sb, new Vector2(1280, Pos.Y + 25), Color.White);

            Sprite.Draw(ref sb, new Vector2(-64, Pos.Y + 50), Color.White);
            Sprite.Draw(ref sb, new Vector2(64, Pos.Y + 50), Color.White);
            Sprite.Draw(ref sb, new Vector2(192, Pos.Y + 50), Color.White);
            Sprite.Draw(ref sb, new Vector2(320, Pos.Y + 50), Color.White);
            Sprite.Draw(ref sb, new Vector2(448, Pos.Y + 50), Color.White);
            Sprite.Draw(ref sb, new Vector2(576, Pos.Y + 50), Color.White);
            Sprite.Draw(ref sb, new Vector2(704, Pos.Y + 50), Color.White);
            Sprite.Draw(ref sb, new Vector2(832, Pos.Y + 50), Color.White);
            Sprite.Draw(ref sb, new Vector2(960, Pos.Y + 50), Color.White);
            Sprite.Draw(ref sb, new Vector2(1088, Pos.Y + 50), Color.White);
            Sprite.Draw(ref sb, new Vector2(1216, Pos.Y + 50), Color.White);
            Sprite.Draw(ref sb, new Vector2(1344, Pos.Y + 50), Color.White);

            sb.Draw(Below, new Rectangle(0, (int)(Pos.Y + 114 ), 1280, 1280), Color.White);
        }
        /// <summary>
        /// Puts the surface 120 px above the level bottom: 50000 - 120 = 49880 with the current
        /// tile constants.
        /// </summary>
        public void Reset()
        {
            Height = (TileClass.TileSize * TileClass.VerTiles) - 120;
        }
        /// <summary>
        /// Places the surface three tiles (150 px) below start, since a larger Height is lower on
        /// screen.
        /// </summary>
        public void Reset(float start)
        {
            Height = start + TileClass.TileSize*3;
        }
    }
}
