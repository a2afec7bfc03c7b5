/*
 * Simulates one falling, sliding object against a tile grid and draws its sprite. Each Update adds
 * gravity, resolves collisions with the tiles around the object, damps horizontal speed, and then
 * moves it by velocity scaled to elapsed time. CheckCol both corrects the position and zeroes,
 * reverses or keeps the velocity, so it must run before the move step. Set puts the object at rest
 * at a new spot.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System.Xml.Serialization;

namespace Robot_2
{
    public class ObjectClass
    {
        public Vector2 StartPos;
        public Vector2 Pos;
        public Vector2 Vel;
        Texture2D Sprite;
        bool Ground = false;
        /// <summary>
        /// Holds the type of the last tile landed on and is not cleared while airborne, so
        /// horizontal damping keeps following it.
        /// </summary>
        byte groundtype = 0;

        public ObjectClass(ContentManager Content, Vector2 pos)
        {
            Pos = pos;
            StartPos = pos;
            Vel = Vector2.Zero;
            Sprite = Content.Load<Texture2D>("imgs\\mobs\\obj0");
        }
        public void Set(Vector2 thepos)
        {
            Pos = thepos;
            StartPos = thepos;
            Vel = Vector2.Zero;
        }
        public void Update(ref float dt,ref TileClass[,] tiles)
        {
            Vel.Y += 1;


            // Gravity adds 1 on every call regardless of dt, and falling speed is capped at 40.
            if (Vel.Y > 40) Vel.Y = 40;

            Ground = false;

            CheckCol(ref tiles);
            if (groundtype != 4)
                Vel.X *= 0.9f;

            // A dt of 33 applies the full velocity, and a dt of 16.5 moves half as far.
            Pos += Vel * (dt / 33);

        }

        public void CheckCol(ref TileClass[,] tiles)
        {
            Point Index = new Point((int)(Pos.X / TileClass.TileSize), (int)(Pos.Y / TileClass.TileSize));
            bool breakall = false;
            // Each 45 by 50 probe box is shifted by only the X velocity or only the Y velocity, so
            // each axis is resolved on its own.
            Rectangle X = new Rectangle((int)(Pos.X + Vel.X), (int)(Pos.Y), 45, 50);
            Rectangle Y = new Rectangle((int)(Pos.X), (int)(Pos.Y + Vel.Y), 45, 50);
            Rectangle Tile = new Rectangle(0, 0, TileClass.TileSize, TileClass.TileSize);

            // Scans the tile holding the top-left corner and its eight neighbors.
            for (int i = Index.X - 1; i < Index.X + 2; i++)
                for (int j = Index.Y - 1; j < Index.Y + 2; j++)
                    if (tiles[i, j].Type != 0 && tiles[i, j].Enabled)
                    {
                        Tile.X = i * TileClass.TileSize;
                        Tile.Y = j * TileClass.TileSize;
                        Tile.Width = TileClass.TileSize;
                        Tile.Height = TileClass.TileSize;
                        if (Y.Intersects(Tile) && !breakall)
                        {
                            // Falling snaps the box's bottom onto the tile's top: with a tile size
                            // of 32, row 3 gives Pos.Y = 96 - 50 = 46. Rising snaps the box just
                            // under the tile.
                            if (Vel.Y > 1) Pos.Y = j * TileClass.TileSize - 50;
                            else if (Vel.Y < -1)
                                Pos.Y = j * TileClass.TileSize + TileClass.TileSize;


                            if (Vel.Y > 0)
                            {
                                Ground = true;
                                groundtype = tiles[i, j].Type;
                                // Landing on an enabled type 3 tile restarts its animation if it
                                // is paused or finished.
                                if (tiles[i, j].Type == 3 && tiles[i, j].Enabled)
                                    if (!tiles[i, j].Sprite.Animate)
                                        tiles[i, j].Sprite.Reset(true);
                            }

                            // A type 6 tile stops impacts slower than 10 but bounces faster ones
                            // back at 90% speed. breakall then skips every later vertical and
                            // horizontal check in this call.
                            if (tiles[i, j].Type == 6)
                            {
                                if (Math.Abs(Vel.Y) < 10)
                                    Vel.Y = 0;

                                else
                                {
                                    breakall = true;
                                    Vel.Y *= -0.9f;
                                }
                            }

                            else
                                Vel.Y = 0;

                        }
                        if (!breakall)
                            if (X.Intersects(Tile))
                            {

                                // Only speeds beyond 5 in either direction snap the position, but
                                // any horizontal overlap still zeroes Vel.X.
                                if (Vel.X < -5)
                                    Pos.X = i * TileClass.TileSize + 52;

                                else if (Vel.X > 5)
                                    Pos.X = i * TileClass.TileSize - 45;
                                Vel.X = 0;

                            }
                    }
        }

        public void Draw(ref SpriteBatch sb,ref Vector2 cam)
        {

            sb.Draw(Sprite, Pos - cam + new Vector2(40, 0), Color.White);


        }

    }

}
