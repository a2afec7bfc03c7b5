using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;

namespace Robot_2
{
    /// <summary>
    /// Class that reprisent a lava drop aka a time bubble it is the one you see in the menu and level select. its just graphic effects. its very lame
    /// </summary>
    public class GuiLavaButton
    {
        bool LowerPos = true;//when it makes the bubbles rise higher, this is for the floaty effect
        float Rotation;//the rotation of the bubble
        float MinRotation;//the min rotation
        float MaxRotation;//the max rotation
        float RotationPos;//how far into the rotating it has gotten IE how close to the max is it?
        float Height;//the heigt of the bubble
        int MinHeight;//the min heigt it can reach
        int CurretnMaxHeight;//the current max height it can reach. this is so it can be adjsted for varios reasons
        int MaxHeight;//the max hight it can reach.
        bool MovingUp;//if your moving up or down
        float XPos;//the X position for it and its stand
        Vector2 Center;//the center for the sprite for rotating
        Vector2 OverLayCenter;//same but for the overlay part of the lava drop
        Texture2D Sprite;//the texture for the bubble
        Texture2D OverLay;//the texture for the overlay
        float RotationSpeed;//how fast it rotates
        float HeightSpeed;//how fast it goes up and down

        /// <summary>
        /// a new lava drop make with the given settings
        /// </summary>
        /// <param name="Pos">the position</param>
        /// <param name="Rot">the starting rotation</param>
        /// <param name="TheSprite">the spirte for it</param>
        /// <param name="OverlaySprite">the overlay spirte</param>
        public GuiLavaButton(Vector2 Pos, float Rot, Texture2D TheSprite, Texture2D OverlaySprite)
        {
            this.XPos = Pos.X;
            this.Height = Pos.Y;//pos the start for height
            this.MinHeight = (int)this.Height + 10;//the min height it can be
            this.MaxHeight = (int)this.Height - 120;//the max heiht it could be
            this.CurretnMaxHeight = (int)this.Height - 20;//the current max is jsut a little lower to start with
            // Screen Y grows downward, so MaxHeight (Y-120) is the highest point and MinHeight
            // (Y+10) the lowest. Next's upper bound is exclusive, so the start lands in [Y-120,
            // Y-21).
            this.Height = Gloables.RandomNumber.Next(MaxHeight, CurretnMaxHeight);//pick a random height to start with so the don't all move the same
            this.Rotation = Rot;//set the starting rot
            this.RotationPos = (float)Gloables.RandomNumber.NextDouble();//set the starting rot posistion
            // 0.1308997 radians is about 7.5 degrees, so the bubble sways within a band about 15
            // degrees wide centred on Rot.
            this.MinRotation = Rot - 0.1308997f;//7 degress less
            this.MaxRotation = Rot + 0.1308997f;// 7 degress more
            // Next(10) gives 0..9, so each spin direction has an even chance. RotationSpeed is not
            // read by Update, which is driven by RotationPos.
            if (Gloables.RandomNumber.Next(10) >= 5)
            {
                this.RotationSpeed = 0.001f;
            }
            else
            {
                this.RotationSpeed = -0.001f;
            }

            this.Sprite = TheSprite;//set the sprites to draw
            this.OverLay = OverlaySprite;

            this.OverLayCenter = new Vector2((float)this.OverLay.Width / 2, this.OverLay.Height / 2f);//set the over lay center, needed for rotationing and drawing right
            this.Center = new Vector2(this.Sprite.Width / 2f, this.Sprite.Height / 2f);//the sprites center, needed for rotaing and drawing right
        }

        /// <summary>
        /// updates the bubble
        /// </summary>
        /// <param name="dt">the time since the last update, used for the speed</param>
        public void Update(float dt)
        {
            // At dt of 16 ms this adds 0.0016 per frame, so one pass from -1 to 1 takes about 20
            // seconds.
            RotationPos += dt / 10000f;//update the rot position
            if (RotationPos > 1)//if its out of band reset it the range, this i like a cyclic buffer, like a cli, whatever spins
            {
                // Wrapping to -1 rather than 0 lets Math.Abs below trace 1 down to 0 and back up,
                // so the sway eases back instead of snapping.
                RotationPos = -1;
            }


            if (MovingUp)
            {
                // Subtracting from Y raises the bubble on screen. At dt/80 a 16 ms frame moves it
                // 0.2 pixels.
                Height -= dt / 80;//move it up
                // When MoveUp has set both limits to the top, a bubble still more than 20 pixels
                // below it gets an extra dt/20 push so it climbs quickly.
                if (MaxHeight == CurretnMaxHeight)
                {
                    if (Height > CurretnMaxHeight + 20)
                    {
                        Height -= dt / 20;
                    }
                }

                if (Height < CurretnMaxHeight)
                {//if its past the point it should go then set it to move down.
                    MovingUp = false;
                }
            }
            else
            {
                Height += dt / 80;
                if (MaxHeight == CurretnMaxHeight)
                {
                    // In raised mode the bubble bobs between MaxHeight and MaxHeight+20, turning
                    // up again once it falls past that band.
                    if (Height > MaxHeight + 20)
                    {
                        MovingUp = true;
                    }
                }
                else
                {
                    // After MoveDown, a bubble still above the new top limit falls an extra dt/20
                    // so it catches up fast.
                    if (Height < CurretnMaxHeight)
                    {
                        Height += dt / 20;
                    }
                    if (Height > MinHeight)
                    {
                        MovingUp = true;
                    }
                }


            }
            // Lerp with a value in [0,1] keeps Rotation between MinRotation and MaxRotation.
            this.Rotation = MathHelper.Lerp(MinRotation, MaxRotation, Math.Abs(RotationPos));//calculate te rotation
        }

        /// <summary>
        /// Sets the top limit to the highest point, so Update switches to the raised bobbing
        /// branch.
        /// </summary>
        public void MoveUp()
        {
            CurretnMaxHeight = MaxHeight;
            MovingUp = true;
        }
        public void MoveDown()
        {
            MovingUp = false;
            // The top limit becomes MinHeight-20, about Y-10, so the bubble bobs within the 20
            // pixels above MinHeight.
            CurretnMaxHeight = MinHeight - 20;
        }
        /// <summary>
        /// draws the bubble
        /// </summary>
        /// <param name="sb">the spritebatch to draw with</param>
        public void Draw(ref SpriteBatch sb)
        {
            sb.Draw(this.Sprite, new Vector2(this.XPos, Height), null, Color.White, Rotation, this.Center, 1.0f, SpriteEffects.None, 0);//draw the first part of the lava drop, also know as the bubble
            // The overlay is anchored at MinHeight+20. Its offset is the bubble-to-anchor distance
            // turned by the sway angle, so its X follows the bubble's tilt.
            Vector2 Pos = Vector2.Transform(new Vector2(0, MathHelper.Distance(Height, MinHeight + 20)), Matrix.CreateRotationZ(Rotation));//get the rotated position for the second part of the lava drop
            // The overlay turns about its own centre.
            sb.Draw(this.OverLay, new Vector2(this.XPos + Pos.X, MinHeight + 20), null, Color.White, Rotation, this.OverLayCenter, 1.0f, SpriteEffects.None, 0);//draws the second part of the lava drop
        }
    }
}
