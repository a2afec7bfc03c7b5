/*
 * Runs a lift sequence: an arm grabs the player at a fixed spot and carries them up ahead of the
 * rising lava, swaying slightly. Fireballs rise from below and hurt the player on contact.
 * armClass.Update first checks for the catch, keeps the player pinned under the arm, damps the
 * sway and sets the camera. Once the lava is near, it moves arm and player up by the lava's
 * per-update rise and manages the FireBallClass instances. The player is dropped past a height
 * threshold, after which the arm falls away. This relies on Lava.Update having set
 * PixelsThisUpdate earlier in the frame.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using BelreRo;
namespace Robot_2
{
    public class FireBallClass
    {
        public Vector2 Pos;
        Vector2 Vel;
        public float lifetime;
        public FireBallClass(Vector2 armpos)
        {
            // Spawn x is uniform in [x - 150, x + 150), and y is 650 below the given point.
            // Callers pass Lava.Height - 600, so fireballs appear 50 px under the lava surface.
            Pos = new Vector2(Gloables.RandomNumber.Next((int)armpos.X - 150, (int)armpos.X + 150), armpos.Y + 650);
            // Upward speed of 4, 5 or 6 px per 16.666 ms step, because the upper bound of Next is
            // exclusive.
            Vel = new Vector2(0, -Gloables.RandomNumber.Next(4, 7));
        }
        public void Update(ref float dt)
        {
            // Scaled by dt / 16.666, so Vel is per 60 Hz frame: dt 33.3 moves twice Vel.
            Pos = Pos + (Vel * (dt / 16.666f));
            // Milliseconds alive; armClass removes the fireball once this passes 3000.
            lifetime = lifetime + dt;
        }
    }
    public class armClass
    {
        public Vector2 Pos;
        public Vector2 Vel;
        public Texture2D Arm;

        public float Angle;
        private float _RotSpeed;
        /// <summary>
        /// Rotation pivot: the horizontal centre of the arm texture, 5 px below its top.
        /// </summary>
        private Vector2 _rotpos;
        public bool GotPlayer;
        /// <summary>
        /// One-shot request consumed by the next Update, which snaps the player into the grip.
        /// </summary>
        public bool SetPlayPos;
        private Game1 parent;
        private Texture2D FireBallSprite;
        private List<FireBallClass> FireBalls = new List<FireBallClass>();
        /// <summary>
        /// Once set, Update moves the arm by Vel each update so it falls away; only Reset clears
        /// it.
        /// </summary>
        private bool DropedPlayer;
        /// <summary>
        /// Single-element array holding the fireball sound.
        /// </summary>
        private SoundEffect[] fireballs = new SoundEffect[1];
        public armClass(Texture2D TheSprite, Game1 theparent)
        {
            parent = theparent;
            Arm = TheSprite;
            FireBallSprite = theparent.Content.Load<Texture2D>("imgs\\mobs\\fireball");
            fireballs[0] = theparent.Content.Load<SoundEffect>("audio\\effects\\fireball");
            Reset();
        }
        public void Reset()
        {
            Angle = 0;
            // Tile (11, 740) in pixels: (550, 37000).
            Pos = new Vector2(11, 740) * TileClass.TileSize;
            _rotpos = new Vector2(Arm.Width / 2f, 5);
            GotPlayer = false;
            Vel = Vector2.Zero;
            Angle = 0;
            DropedPlayer = false;
        }
        /// <summary>
        /// Sway speed in radians per 16.666 ms; neither Reset nor CatchPlayer clears it.
        /// </summary>
        float anglevel;
        float TimeSinceLastFired;
        public void CatchPlayer()
        {
            GotPlayer = true;
            SetPlayPos = true;
            parent.GameMusic.ChangePlayList("lift");
            Vel = Vector2.Zero;
            Angle = 0;
        }
        public void DropPlayer()
        {
            GotPlayer = false;
            // Unscaled per-update movement of 2 px right and 30 px down, with nothing added over
            // time.
            Vel = new Vector2(2, 30);
            DropedPlayer = true;
            parent.GameMusic.ChangePlayList("rapid");
        }
        Vector2 playeroffset;
        float TimeSinceLastRandomFire;
        public void Update(ref Vector2 playerpos, ref float dt, ref Vector2 cam, ref float lavaheight, float normaldt)
        {
            if (!GotPlayer)
            {
                // Three 50 px squares side by side cover x 450 to 599 and y 37250 to 37299. The
                // player's position is truncated to an integer point and tested against each
                // square.
                if (new Rectangle(500, 37250, TileClass.TileSize, TileClass.TileSize).Contains(new Point((int)playerpos.X, (int)playerpos.Y))
                    || new Rectangle(450, 37250, TileClass.TileSize, TileClass.TileSize).Contains(new Point((int)playerpos.X, (int)playerpos.Y))
                    || new Rectangle(550, 37250, TileClass.TileSize, TileClass.TileSize).Contains(new Point((int)playerpos.X, (int)playerpos.Y)))
                {
                    CatchPlayer();
                }
            }
            if (DropedPlayer)
            {
                // This runs before the GotPlayer check, so a dropped arm keeps falling even though
                // the rest of Update returns early.
                Pos = Pos + Vel;
                Angle = Angle + 0.01f;
            }
            if (SetPlayPos)
            {
                // The grip point is 23 px left of and 280 px below the arm, and the player's
                // velocity is cleared.
                playerpos = Pos + new Vector2(-23, 280);
                parent.Player.Vel = Vector2.Zero;
                SetPlayPos = false;
            }
            if (GotPlayer)
            {
                // Rotating (0, 300) by Angle and dropping Y leaves only the horizontal sway, -300
                // sin(Angle): Angle 0.05 gives about -15 px.
                playeroffset = Vector2.Transform(new Vector2(0, 300), Matrix.CreateRotationZ(Angle));
                playeroffset.Y = 0;
                // The arm follows the player sideways, undoing the -23 offset used when snapping.
                Pos.X = playerpos.X + 23;
            }
            else
            {
                // While the player is not held, fireballs are discarded and nothing below runs.
                FireBalls.Clear();
                return;
            }
            parent.Player.Ground = false;
            // The sway is damped by 0.2% per update. A step that would pass ±0.05 rad zeroes it,
            // and beyond ±0.01 rad a small push, scaled to frame time, acts back toward zero.
            anglevel = anglevel * 0.998f;
            if (Angle + anglevel > 0.05)
            {
                anglevel = 0;
            }
            if (Angle + anglevel < -0.05)
            {
                anglevel = 0;
            }
            if (Angle > 0.01)
            {
                anglevel = anglevel - (0.0001f * (dt / 16.666f));
            }
            if (Angle < -0.01)
            {
                anglevel = anglevel + (0.0001f * (dt / 16.666f)); ;
            }
            Angle = Angle + (anglevel * (dt / 16.666f));
            cam.X = 0;
            // The camera is locked to x 0 and to one tile below the arm's y.
            cam.Y = (Pos.Y + TileClass.TileSize);
            
            if (parent.CameraShakeTime > 0)
            {
                
                    // Adds a random offset in [0, strength) on each axis to parent.Camera, not to
                    // the cam parameter, while CameraShakeTime stays positive.
                    parent.CameraShake = new Vector2((float)Gloables.RandomNumber.NextDouble() * parent.CamerShakeStrenth, (float)Gloables.RandomNumber.NextDouble() * parent.CamerShakeStrenth);
                    parent.Camera = parent.Camera + parent.CameraShake;
                    parent.CameraShakeTime = parent.CameraShakeTime - dt;
            }

            // The lift phase runs once the lava surface is less than 700 px below the arm.
            if (Pos.Y + (700) > lavaheight)
            {
                // Above y 29850 the player is dropped.
                if (playerpos.Y < 29850)
                {
                    DropPlayer();
                }

                // While the player is more than 150 px above the lava, arm and player rise at 97%
                // of the lava's rate, so the gap shrinks by 0.03 px for each pixel the lava rises.
                // Closer than that, they match the lava's rate and the gap stays fixed.
                if (playerpos.Y + 150 < lavaheight)
                {
                    Pos.Y = Pos.Y - parent.Lava.PixelsThisUpdate * 0.97f;
                    playerpos.Y = playerpos.Y - parent.Lava.PixelsThisUpdate * 0.97f;
                }
                else
                {
                    Pos.Y = Pos.Y - parent.Lava.PixelsThisUpdate;
                    playerpos.Y = playerpos.Y - parent.Lava.PixelsThisUpdate;
                }
                if (parent.InGameMenu == false)
                {
                    // Random fireballs are timed with normaldt and aimed ones with dt. Each timer
                    // resets to zero when it fires, dropping any time beyond the threshold.
                    TimeSinceLastRandomFire = TimeSinceLastRandomFire + normaldt;
                    if (TimeSinceLastRandomFire > 1453f)
                    {
                        // x is uniform over [0, 1280) before FireBallClass adds its ±150 spread.
                        FireBalls.Add(new FireBallClass(new Vector2(Gloables.RandomNumber.Next(1280), 
                            parent.Lava.Height - 600)));
                        fireballs[0].Play();
                        TimeSinceLastRandomFire = 0;
                    }

                    
                    TimeSinceLastFired += dt;
                    if (TimeSinceLastFired > 2900)
                    {
                        // Aimed at the arm's current x.
                        FireBalls.Add(new FireBallClass(new Vector2(Pos.X,
                            parent.Lava.Height - 600)));
                        fireballs[0].Play();
                        TimeSinceLastFired = 0;
                    }
                    Stack<int> RemoveThese = new Stack<int>();
                    for (int i = 0; i < FireBalls.Count; i++)
                    {
                        FireBalls[i].Update(ref normaldt);
                        // Contact means within 40 px of a point 15 px below the fireball's
                        // position. 4 health is taken on every update spent inside, not once per
                        // fireball.
                        if (Vector2.Distance(FireBalls[i].Pos + new Vector2(0, 15), playerpos) < 40)
                        {
                            parent.Player.Helth -= 4;
                        }
                        if (FireBalls[i].lifetime > 3000)
                        {
                            RemoveThese.Push(i);
                        }
                    }
                    // Indices were pushed in ascending order, so popping removes the highest first
                    // and each removal leaves the pending indices valid.
                    while (RemoveThese.Count > 0)
                    {
                        FireBalls.RemoveAt(RemoveThese.Pop());
                    }
                }
            }
            // Keeps the lava at most 1000 px below the arm by raising the caller's lava height:
            // with the arm at y 37000 and lava at 50000, it becomes 38000.
            if (lavaheight - Pos.Y > 1000)
            {
                lavaheight = Pos.Y + 1000;
            }
        }
        public void Draw(ref SpriteBatch sb, ref Vector2 cam)
        {
            // The arm is drawn 40 px right of Pos, rotated by Angle about _rotpos.
            sb.Draw(Arm, Pos - cam + new Vector2(40, 0), null, Color.White, Angle, _rotpos, 1, SpriteEffects.None, 0);
            if (this.GotPlayer)
            {
                // While held, the player is drawn by the arm using the same Angle and the sway
                // offset from Update.
                parent.Player.Draw(ref sb, ref cam, ref Angle, playeroffset);
                if (parent.InGameMenu == false)
                {
                    for (int i = 0; i < FireBalls.Count; i++)
                    {
                        sb.Draw(FireBallSprite, FireBalls[i].Pos - cam + new Vector2(40,0), Color.White);
                        // The particle trail is triggered from Draw, so its rate follows how often
                        // Draw runs.
                        parent.FireBall.Trigger(FireBalls[i].Pos + new Vector2(55, 15));
                    }
                }
            }
        }
    }
}
