using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

namespace Robot_2
{
    /// <summary>
    /// the class for the bimb used for playerbombing for both robots and mobs
    /// </summary>
    public class BombClass
    {
        const int BombStartTime = 1000;//how long it take before it explodes
        float LifeTime;//how long it has been around
        float flashtimer;//the amount to flash, its absolute value over 100 is used as the alpha. creats a flashing effect
        public Vector2 pos;//the position of the bimb
        public bool alive = true;//if its alive, if not its remvoed from the bomblist

        /// <summary>
        /// a new bomb
        /// </summary>
        /// <param name="thepos">the position it should be</param>
        public BombClass(Vector2 thepos)
        {
            pos = thepos;
        }
        /// <summary>
        /// update the bomb, ticks down its live and such
        /// </summary>
        /// <param name="dt">time since the last update</param>
        /// <param name="tiles">ths tile level</param>
        /// <param name="mob">the mob to check for any damage</param>
        /// <param name="turrets">the turrets to make sure they are triggered as they should be</param>
        /// <param name="parent">the mob that planted the bomb to calc score and sich, can be almost any mob.</param>
        public void Update(ref float dt, ref TileClass[,] tiles, MobClass mob, ref List<TurretClass> turrets, MobClass parent)
        {
            // flashtimer runs from -100 to 100 and wraps, so Math.Abs in Draw fades the bomb in
            // and out about every 200 ms.
            this.flashtimer += dt;//update flash timer
            if (this.flashtimer > 100)
            {//if all the way then go back to nothing
                this.flashtimer -= 200;
            }
            LifeTime += dt;//update the life
            if (LifeTime > BombStartTime)//if time is up, then BOOM
            {
                // DistanceSquared skips the square root, so 8000 means a radius of about 89
                // pixels. The +20,20 offset measures from near the mob's middle, not its corner.
                float dist = Vector2.DistanceSquared(this.pos, mob.Pos + new Vector2(20, 20));//get the dist from the bomb to the mob
                if (dist < 8000)
                {//if close enouph then hurt the mob
                    // This runs once per bomb, since alive becomes false in the same step.
                    mob.Helth -= 25;
                }

                float Tdist = 0;
                for (int i = 0; i < turrets.Count; i++)
                {//for each turret
                    Tdist = Vector2.DistanceSquared(this.pos, turrets[i].Pos + new Vector2(20f, 25));//get the dist from the bimb to the turret
                    // 7000 is a squared distance, so the radius is about 84 pixels. Each turret in
                    // range adds 1000 to the score, even one already switched off.
                    if (Tdist < 7000)
                    {//if its close then disble the turret and add to the score to what ever made it
                        turrets[i].Actiavated = false;
                        parent.parent.CurrentScore += 1000;
                    }
                }

                // Tiles are 50 pixels square. The loop covers the 3x3 block around the bomb's
                // tile, cut at the grid's edges.
                Point K = new Point((int)(this.pos.X / TileClass.TileSize), (int)(this.pos.Y / TileClass.TileSize));//get the tile posistion of the bomb
                for (int x = Math.Max(K.X - 1, 0); x < Math.Min(K.X + 2, TileClass.HorTiles); x++)//scan around the bimb
                {
                    for (int y = Math.Max(K.Y - 1, 0); y < Math.Min(K.Y + 2, TileClass.VerTiles); y++)
                    {
                        if (tiles[x, y].Enabled)
                        {//if there is a title
                            if (tiles[x, y].Type == 2)
                            {//if its a normal tile then break it, and show exspode and add to the score
                                tiles[x, y].Enabled = false;
                                // The +70,+25 offset lines the effect up with the tile on screen.
                                parent.parent.BrickExspode.Trigger(new Vector2(x * TileClass.TileSize + 70, y * TileClass.TileSize + 25));
                                parent.parent.CurrentScore += 1;
                            }

                            if (tiles[x, y].Type == 3)
                            {//if craked then animte and add to the score
                                tiles[x, y].Sprite.Animate = true;
                                parent.parent.CurrentScore += 1;
                            }
                            if (tiles[x, y].Type == 4)
                            {//if a high tiles, move it down mroe, and add to the score
                                tiles[x, y].Sprite.NextFrame();
                                parent.parent.CurrentScore += 2;
                            }
                            if (tiles[x, y].Type == 8)
                            {//if box then make it blow up later
                                // Boxes are only flagged here. Their blast is left for whatever
                                // reads BlowUp later.
                                tiles[x, y].BlowUp = true;
                                parent.parent.CurrentScore += 100;
                            }
                        }
                    }
                }
                this.alive = false;//now its ded
            }
        }
        /// <summary>
        /// To draw the bimb ofcourse
        /// </summary>
        /// <param name="sb">spirite batch to draw to</param>
        /// <param name="sprite">bimb sprite</param>
        /// <param name="cam">the camera posiotn, needed so it knows wher on screen to project the bimb. without it wont work</param>
        public void Draw(ref SpriteBatch sb, ref Texture2D sprite, ref Vector2 cam)
        {
            // Draws at a 40 pixel X offset, shifted by the camera into screen space, with alpha
            // set by the flash timer, 0 to 1.
            sb.Draw(sprite, this.pos + new Vector2(40, 0) - cam, null, Color.White * (Math.Abs(this.flashtimer) / 100), 0, new Vector2(sprite.Width / 2f, sprite.Height / 2f), 1.0f, SpriteEffects.None, 0);
        }
    }
}
