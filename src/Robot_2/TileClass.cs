/*
 * Holds one cell of a tile grid: a type byte, an animation, an Enabled flag that decides drawing,
 * and a bomb countdown. The two loaders map a type to an animation setup taken from a shared
 * texture array. Update then applies per-type behaviour each frame, and Draw renders the tile only
 * while Enabled. Bomb tiles reach into the whole grid passed to Update to arm neighbouring bombs
 * and remove ice. They also use the owning Game1 for sound, camera shake and particle effects. The
 * static fields give the grid and cell size, which the lava and arm code also read.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using BelreRo;
#endregion
namespace Robot_2
{
    public class TileClass
    {
        public TextureAnimation Sprite;
        /// <summary>
        /// 0 means empty; 1 to 8 select the behaviour handled in Update.
        /// </summary>
        public byte Type;
        /// <summary>
        /// Controls drawing; types 3, 4, 5 and 8 clear it themselves in Update.
        /// </summary>
        public bool Enabled;
        /// <summary>
        /// Starts the bomb countdown; set on neighbouring bombs when one explodes, and public so
        /// any holder can set it.
        /// </summary>
        public bool BlowUp;
        /// <summary>
        /// Counts down by dt once BlowUp is set; neither loader resets it.
        /// </summary>
        public float TimeTillExsplode = 40;

        /// <summary>
        /// The grid is 24 by 1000 cells of 50 px, giving 1200 by 50000 px. These fields are public
        /// and mutable, and values derived from them, such as the lava's start height, read them at
        /// the moment they run.
        /// </summary>
        public static int HorTiles = 24;
        public static int VerTiles = 1000;
        public static int TileSize = 50;

        /// <summary>
        /// Owning game, used only by fading and bomb tiles for effects, audio, camera shake and the
        /// player's position.
        /// </summary>
        private Game1 Parnet;
        /// <summary>
        /// Latch so the fading effect fires once per visit to frame 3 rather than on every update
        /// spent there.
        /// </summary>
        private bool NotTriggered = true;

        public TileClass(Game1 theparent)
        {
            Parnet = theparent;
        }

        /// <summary>
        /// Changes the texture of this TileClass instance
        /// </summary>
        /// <param name="tile">The type of tile wanted(int) 1 - 8</param>
        /// <param name="text">An array of textures containg the sprites of all tiles</param>
        public void ChangeTexture(byte tile, Texture2D[] text)
        {
            // Takes a zero-based index: 0 becomes type 1 (sand) and 7 becomes type 8. Byte
            // arithmetic wraps, so 255 becomes 0 and matches no case.
            tile += 1;
            Type = tile;
            // Set before the switch, so a value that no case handles still leaves the tile
            // enabled, with its previous Sprite.
            Enabled = true;
            switch (tile)
            {
                case 1://sand
                    // text[tile - 1] needs at least tile entries: type 8 reads text[7].
                    Sprite = new TextureAnimation(text[tile - 1], 1, 1000);
                    break;
                case 2://rock
                    Sprite = new TextureAnimation(text[tile - 1], 1, 1000);
                    break;
                case 3://Bounce
                    // Bounce is created paused and non-looping; Update disables it once its
                    // animation reports Ended.
                    Sprite = new TextureAnimation(text[tile - 1], 8, 60);
                    Sprite.Pause();
                    Sprite.Looped = false;
                    break;
                case 4://ice
                    // Ice is also created paused; Update disables it on Ended, and a nearby
                    // exploding bomb disables it at once.
                    Sprite = new TextureAnimation(text[tile - 1], 7, 1000);
                    Sprite.Pause();
                    break;
                case 5://Fading
                    Sprite = new TextureAnimation(text[tile - 1], 4, 1000);
                    Sprite.Looped = true;
                    break;
                case 6://Lava
                    Sprite = new TextureAnimation(text[tile - 1], 1, 1000);
                    break;
                case 7://Metal_Brick
                    Sprite = new TextureAnimation(text[tile - 1], 4, 100);
                    Sprite.Looped = true;
                    break;
                case 8://bomb
                    Sprite = new TextureAnimation(text[tile - 1], 1, 1000);
                    break;
            }
        }
        /// <summary>
        /// Loads this Tileclass with a texture (not enabled)
        /// </summary>
        /// <param name="tile">The type of tile wanted(int) 1 - 8</param>
        /// <param name="text">An array of textures containg the sprites of all tiles</param>
        public void LoadTexture(byte tile, Texture2D[] text)
        {
            // Unlike ChangeTexture, the value is used as the type directly, so 1 to 8 are the
            // types handled here.
            Type = tile;
            // Cleared first so that 0 or an unknown type leaves an undrawn tile with Sprite
            // unchanged; each handled case turns it back on.
            Enabled = false;
            switch (tile)
            {
                case 1://sand
                    Sprite = new TextureAnimation(text[tile - 1], 1, 1000);
                    Enabled = true;
                    break;
                case 2://rock
                    Sprite = new TextureAnimation(text[tile - 1], 1, 1000);
                    Enabled = true;
                    break;
                case 3://Bounce
                    Sprite = new TextureAnimation(text[tile - 1], 8, 60);
                    Sprite.Pause();
                    Enabled = true;
                    Sprite.Looped = false;
                    break;
                case 4://ice
                    Sprite = new TextureAnimation(text[tile - 1], 7, 1000);
                    Sprite.Pause();
                    Enabled = true;
                    break;
                case 5://Fading
                    Sprite = new TextureAnimation(text[tile - 1], 4, 1000);
                    Sprite.Looped = true;
                    Enabled = true;
                    break;
                case 6://Lava
                    Sprite = new TextureAnimation(text[tile - 1], 1, 1000);
                    Enabled = true;
                    break;
                case 7://Metal_Brick
                    Sprite = new TextureAnimation(text[tile - 1], 4, 100);
                    Sprite.Looped = true;
                    Enabled = true;
                    break;
                case 8://bomb
                    Sprite = new TextureAnimation(text[tile - 1], 1, 1000);
                    Enabled = true;
                    break;
            }
        }
        /// <summary>
        /// Animates this tile and makes it dissapear if enough time has passed (for ice)
        /// </summary>
        public void Update(float dt, ref int x, ref int y, ref TileClass[,] tiles)
        {
            // Type 0 is skipped entirely, so an empty tile never touches its Sprite.
            if (Type != 0)
            {
                Sprite.Update(dt);
                if (Type == 3)
                {
                    if (Sprite.Ended)
                    {
                        Enabled = false;
                    }
                }
                if (Type == 4)
                {
                    if (Sprite.Ended)
                    {
                        Enabled = false;
                    }
                }
                // A fading tile is disabled while its animation shows frame 3 and re-enabled on
                // any other frame, so it blinks in step with the looped animation set by the
                // loaders.
                if (Type == 5)
                {
                    if (Sprite.CurrentFrame == 3)
                    {
                        Enabled = false;
                        if (NotTriggered)
                        {
                            // The effect position is the tile's pixel corner plus (68, 20): tile
                            // (2, 10) gives (168, 520).
                            Parnet.DisaperEffect.Trigger(new Vector2(x * TileClass.TileSize + 68, y * TileClass.TileSize + 20));
                            NotTriggered = false;
                        }
                    }
                    else
                    {
                        Enabled = true;
                        NotTriggered = true;
                    }
                }
                if (Type == 8)
                {
                    // A disabled bomb is skipped, which includes one that has already exploded, so
                    // it cannot go off twice.
                    if (Enabled == false)
                        return;
                    if (BlowUp)
                    {
                        // With dt 16.666 the 40 drops to 23.3, 6.7 and then -10.0, so the bomb
                        // goes off on the fourth Update call after BlowUp is set.
                        if (TimeTillExsplode <= 0)
                        {
                            Enabled = false;
                            // Only the first two explosions counted in NumberOfBombThisUpdate play
                            // a sound; this method never resets the counter.
                            if (Parnet.NumberOfBombThisUpdate < 2)
                            {
                                Parnet.Audio_Effect_Bomb[Gloables.RandomNumber.Next(3)].Play(0.5f, 0, 0);
                                Parnet.NumberOfBombThisUpdate++;
                            }

                            // Each explosion adds 6 to the shake strength while it is below 25 (0,
                            // 6, 12, 18, 24, then 30). Once the strength is 25 or more it stops
                            // growing, and the shake time is set to 700 instead of 100.
                            if (Parnet.CamerShakeStrenth < 25)
                            {
                                Parnet.CameraShakeTime = 100;
                                Parnet.CamerShakeStrenth += 6;
                            }
                            else
                            {
                                Parnet.CameraShakeTime = 700;
                            }
                            // Effects and rumble run only when the bomb row's pixel y is under the
                            // player's y plus 500. With the player at y 1000 that covers rows 0 to
                            // 29.
                            if (Parnet.Player.Pos.Y + 500 > y * TileClass.TileSize)
                            {
                                Parnet.ExsplostionEffect.Trigger(new Vector2(x, y) * TileClass.TileSize + new Vector2(65, 25));
                                Parnet.PlayerOne.SetLRumble(0.5f, 100);
                            }
                            // The 3x3 neighbourhood includes this tile. It is read as
                            // tiles[x-1..x+1, y-1..y+1], cut at the grid's edges. Neighbouring bombs
                            // are armed with their own 40 ms delay, and ice is removed.
                            for (int Tx = Math.Max(x - 1, 0); Tx < Math.Min(x + 2, HorTiles); Tx++)
                            {
                                // Bounds are clipped at 0 and at HorTiles or VerTiles, so a bomb
                                // in column 0 reads only columns 0 and 1. The tiles array must be
                                // at least HorTiles by VerTiles.
                                for (int Ty = Math.Max(y - 1, 0); Ty < Math.Min(y + 2, VerTiles); Ty++)
                                {
                                    // This bomb lies in its own neighbourhood and gets BlowUp
                                    // again, which changes nothing because it is now disabled.
                                    if (tiles[Tx, Ty].Type == 8)
                                    {
                                        tiles[Tx, Ty].BlowUp = true;
                                    }
                                    if (tiles[Tx, Ty].Type == 4)
                                    {
                                        tiles[Tx, Ty].Enabled = false;
                                        // The test uses the bomb's row, not the ice tile's, to
                                        // decide whether to show the effect.
                                        if (Parnet.Player.Pos.Y + 500 > y * TileClass.TileSize)
                                        {
                                            Parnet.IceEffect.Trigger(new Vector2(Tx, Ty) * TileClass.TileSize + new Vector2(65, 25));
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Only armed bombs count down.
                            TimeTillExsplode -= dt;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Draws this tile
        /// </summary>
        /// <param name="pos">The position of this tile (exceptipn: the x,y values woulfbe 1 tile index off)
        /// pos x,y would really be Tilepos.X * TileClass.TileSize</param>
        public void Draw(ref SpriteBatch sb, Vector2 pos, ref Vector2 Camera)
        {
            // pos is in pixels, and Camera is subtracted so the tiles scroll with the view.
            if (Enabled)
            {
                Sprite.Draw(ref sb, pos - Camera, Color.White);
            }
        }
    }
}
