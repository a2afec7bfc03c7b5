using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace BelreRo
{
    /// <summary>
    /// Steps through equal-width frames laid left to right on one sheet, advancing one frame each
    /// time the accumulated time passes the frame duration. It can run forward or backward, loop or
    /// stop once.
    /// </summary>
    public class TextureAnimation
    {
        //this class is about a perdiodic replacement of a texture with another
        //the source textures must all be attached to each other on x axis, order: left->right

        //you can animate it thruough jumping from first to last  or last to first.
        //the duration property define the time where the change will be perforemd

        /// <summary>
        /// Creates an animation where animation procedure is normal and animation starts right after initialization.
        /// </summary>
        /// <param name="Sheet">The sprite sheet for animation</param>
        /// <param name="NumberOfFrames">Total number of frames to animate</param>
        /// <param name="Duration">The time between each frame change</param>
        public TextureAnimation(Texture2D Sheet, int NumberOfFrames, int Duration)
        {
            _SpriteSheet = Sheet;
            _NumberOfFrames = NumberOfFrames;
            _Frame_Duration = Duration;
            // Integer division: a 400-pixel sheet with 4 frames gives 100-pixel frames, and with 3
            // frames gives 133, which drops the last pixel. A frame count of zero throws
            // DivideByZeroException.
            _Frame_Width = Sheet.Width / NumberOfFrames;
            _Frame_Height = Sheet.Height;
            // Starts on frame 0, the leftmost slice, whatever order is set later.
            _Render_Rectangle = new Rectangle(
                0, 0, 
                _Frame_Width, 
                _Frame_Height);
            Animate = true;
        }

        /// <summary>
        /// Creates an animation where animation procedure is normal.
        /// </summary>
        /// <param name="Sheet">The sprite sheet for animation</param>
        /// <param name="NumberOfFrames">Total number of frames to animate</param>
        /// <param name="Duration">The time between each frame change</param>
        /// <param name="StartAnimation">State of Animation, (start now or later)</param>
        public TextureAnimation(Texture2D Sheet, int NumberOfFrames, int Duration, bool StartAnimation)
	    {
            _SpriteSheet = Sheet;
            _NumberOfFrames = NumberOfFrames;
            _Frame_Duration = Duration;
            _Frame_Width = Sheet.Width / NumberOfFrames;
            _Frame_Height = Sheet.Height;
            _Render_Rectangle = new Rectangle(
                0, 0,
                _Frame_Width,
                _Frame_Height);
            Animate = StartAnimation;
	    }

        /// <summary>
        /// Creates an animation where animation procedure is normal and animation starts right after initialization.
        /// </summary>
        /// <param name="Sheet">The sprite sheet for animation</param>
        /// <param name="NumberOfFrames">Total number of frames to animate</param>
        /// <param name="Duration">The time between each frame change</param>
        /// <param name="FixedPosition">if you render this animaiton with "RenderToFixedPosition" it will lock on this position</param>
        public TextureAnimation(Texture2D Sheet, int NumberOfFrames, int Duration, Vector2 FixedPosition)
        {
            _SpriteSheet = Sheet;
            _NumberOfFrames = NumberOfFrames;
            _Frame_Duration = Duration;
            _Frame_Width = Sheet.Width / NumberOfFrames;
            _Frame_Height = Sheet.Height;
            _Render_Rectangle = new Rectangle(
                0, 0,
                _Frame_Width,
                _Frame_Height);
            Animate = true;
            // Only the Draw and DrawFrame overloads without a position argument use this position.
            _Position = FixedPosition;
        }

        /// <summary>
        /// Creates an animation where animation procedure is normal.
        /// </summary>
        /// <param name="Sheet">The sprite sheet for animation</param>
        /// <param name="NumberOfFrames">Total number of frames to animate</param>
        /// <param name="Duration">The time between each frame change</param>
        /// <param name="StartAnimation">State of Animation, (start now or later)</param>
        /// <param name="FixedPosition">if you render this animaiton with "RenderToFixedPosition" it will lock on this position</param>
        public TextureAnimation(Texture2D Sheet, int NumberOfFrames, int Duration, Vector2 FixedPosition, bool StartAnimation)
        {
            _SpriteSheet = Sheet;
            _NumberOfFrames = NumberOfFrames;
            _Frame_Duration = Duration;
            _Frame_Width = Sheet.Width / NumberOfFrames;
            _Frame_Height = Sheet.Height;
            _Render_Rectangle = new Rectangle(
                0, 0,
                _Frame_Width,
                _Frame_Height);
            Animate = StartAnimation;
            _Position = FixedPosition;
        }

        /// <summary>
        /// Duration between each frame change
        /// </summary>
        private float _Frame_Duration = 100f;
        /// <summary>
        /// The total frames of animation
        /// </summary>
        private int _NumberOfFrames = 1;

        /// <summary>
        /// Width of each Frame
        /// </summary>
        public int Frame_Width
        {
            get { return _Frame_Width; }            
        }
        /// <summary>
        /// Height of each Frame
        /// </summary>
        public int Frame_Height
        {
            get { return _Frame_Height; }
        }
        /// <summary>
        /// If you are using RenderToFixedPosition this will be your position.
        /// </summary>
        public Vector2 Position
        { 
            get { return _Position; }     
        }
        /// <summary>
        /// The Current frame as a public member
        /// </summary>
        public int CurrentFrame;
        /// <summary>
        /// Procedure of animaton
        /// </summary>
        public AnimationOrder RenderOrder 
        {
            get
            {
                return _RenderOrder;
            }
        }

        /// <summary>
        /// Nothing here reads this flag. The Draw overloads that take dt always call Update
        /// themselves.
        /// </summary>
        public bool Calculate_Frame_In_Draw;
        /// <summary>
        /// With Render_If_Paused you can control if you wish to render the object where
        /// Animate is false
        /// </summary>
        public bool Render_If_Paused = true;
        /// <summary>
        /// If animation should run loop or end it.   
        /// </summary>
        public bool Looped;																					 

        private Rectangle _Render_Rectangle;                        //this is a frame from big sprite sheet

        private int _Frame_Width, _Frame_Height;
        private float _Current_Frame_Druation;

        private Vector2 _Position;

        private AnimationOrder _RenderOrder;
        /// <summary>
        /// If Animaion is moving forward/backward
        /// </summary>
        public bool Animate;
        /// <summary>
        /// Set only when a non-looped run wraps past its last frame. Cleared only by a resetting
        /// SetRenderProcedure or Reset.
        /// </summary>
        private bool _Ended;
      
        private Texture2D _SpriteSheet;

        /// <summary>
        /// When updateing without one more frame and situations like that.
        /// </summary>
        private bool AnimateOnce;

        /// <summary>
        /// If this is true then a non-looped animation has ended
        /// </summary>
        public bool Ended 
        {
            get
            {
                return _Ended;
            }
        }

        #region methods
        /// <summary>
        /// Sets the order of the animation.
        /// </summary>
        /// <param name="Procedure"></param>
        /// <param name="Reset">Should the counter be set to zero?</param>
        public void SetRenderProcedure(AnimationOrder Procedure,bool Reset)
        {
            this._RenderOrder = Procedure;
            if (Reset)
            {
                // Reverse restarts from the rightmost frame and Forward from the leftmost. Any
                // other order leaves CurrentFrame untouched.
                _Current_Frame_Druation = 0;
                if (Procedure == AnimationOrder.Reverse) 
                    CurrentFrame = _NumberOfFrames - 1; 
                if (Procedure == AnimationOrder.Forward) 
                    CurrentFrame = 0; 
                this._Ended = false;
                // A resetting call always restarts playback. Use the overload with Start to reset
                // while paused.
                this.Animate = true;
                this._Render_Rectangle.X = CurrentFrame * _Frame_Width;
            }
        }

        /// <summary>
        /// Sets the order of the animation.
        /// </summary>
        /// <param name="Procedure"></param>
        /// <param name="Reset">Should the counter be set to zero?</param>
        public void SetRenderProcedure(AnimationOrder Procedure, bool Reset, bool Start)
        {
            this._RenderOrder = Procedure;
            if (Reset)
            {
                // Clearing the elapsed time gives the restarted frame its full duration.
                _Current_Frame_Druation = 0;
                if (Procedure == AnimationOrder.Reverse)
                    CurrentFrame = _NumberOfFrames - 1;
                if (Procedure == AnimationOrder.Forward)
                    CurrentFrame = 0;
                this._Ended = false;
                this.Animate = Start;
                // Syncs the drawn region at once, so a paused reset shows its start frame.
                this._Render_Rectangle.X = CurrentFrame * _Frame_Width;
            }
        }

        /// <summary>
        /// Sets the current frame and restarts its duration
        /// </summary>
        /// <param name="TheFrame"></param>
        public void SetFrame(int TheFrame)
        { 
            this.CurrentFrame = TheFrame;
            this._Current_Frame_Druation = 0;
            this._Render_Rectangle.X = CurrentFrame * _Frame_Width;
        }

        /// <summary>
        /// Resets the whole animation.
        /// </summary>
        /// <param name="StartAnimaiton">If you wish to run this animation again set this true</param>
        public void Reset(bool StartAnimaiton)
        { 
            SetRenderProcedure(_RenderOrder, true, StartAnimaiton);
        }

        public void Pause() { Animate = false; }
        public void Resume(){Animate=true;}

        /// <summary>
        /// With this method animaiton will change its frame once
        /// </summary>
        public void NextFrame()
        {
            AnimateOnce = true;
            // Pushes the elapsed time past the threshold, so the next Update advances even while
            // paused. dt is added on top, then the time is discarded.
            _Current_Frame_Druation = this._Frame_Duration + 1;
        }

        public void Update(float dt)
        {
            //dt is the time passed from last update invoking

            if (!Animate && !AnimateOnce)
                return;
            AnimateOnce = false;

            // Time left over past the threshold is dropped, not carried forward. With a 100
            // duration and dt of 16, the 7th update reaches 112, advances, and restarts from 0.
            _Current_Frame_Druation += dt;
            // Strictly greater: time equal to the duration does not advance yet. At most one frame
            // advances per call, however large dt is.
            if (_Current_Frame_Druation > this._Frame_Duration)
            {
                _Current_Frame_Druation = 0;
                if (this.RenderOrder == AnimationOrder.Reverse)
                {
                    CurrentFrame--;
                    if (CurrentFrame < 0)
                    {
                        // A non-looped reverse run wraps to the last frame before stopping, so it
                        // ends showing the rightmost frame.
                        CurrentFrame = _NumberOfFrames - 1;
                        if (!this.Looped)
                        {
                            this.Animate = false;
                            this._Ended = true;
                        }
                    }

                    _Render_Rectangle.X = _Frame_Width * CurrentFrame;
                    // Returning here keeps the Forward branch from also running on the same tick.
                    return;
                }
                else if (this.RenderOrder == AnimationOrder.Forward)
                {

                    CurrentFrame++;
                    if (CurrentFrame >= _NumberOfFrames)
                    {
                        // A non-looped forward run ends showing frame 0, not its last frame.
                        CurrentFrame = 0;
                        if (!this.Looped)
                        {
                            this.Animate = false;
                            this._Ended = true;
                        }
                    }
                    _Render_Rectangle.X = _Frame_Width * CurrentFrame;
                }

            }
        }

        /// <summary>
        /// Renders animation on fixed position.
        /// </summary>
        /// <param name="sb">Spritebatch to draw animation</param>
        public void Draw(ref SpriteBatch sb)
        {
            // A paused animation is still drawn unless Render_If_Paused is false.
            if (!Render_If_Paused && !Animate) return;
            sb.Draw(_SpriteSheet, _Position, _Render_Rectangle, Color.White);
        }
        /// <summary>
        /// Renders animation on fixed position.
        /// </summary>
        /// <param name="sb">Spritebatch to draw animation</param>
        public void Draw(ref SpriteBatch sb, Color RenderCol, float rotation, Vector2 center, float scale, SpriteEffects effect, float Depth)
        {
            if (!Render_If_Paused && !Animate) return;
            
            sb.Draw(_SpriteSheet, _Position, _Render_Rectangle, RenderCol, rotation, center, scale, effect, Depth);
        }
        /// <summary>
        /// Renders animation on fixed position.
        /// </summary>
        /// <param name="dt">Time passed from last invoke</param>
        /// <param name="sb">Spritebatch to draw animation</param>
        public void Draw(float dt, ref SpriteBatch sb)
        {
            // When hidden while paused, this returns before Update, so a pending NextFrame step is
            // not consumed here.
            if (!Render_If_Paused && !Animate) return;
            Update(dt);
            sb.Draw(_SpriteSheet, _Position, _Render_Rectangle, Color.White);            
        }

        /// <summary>
        /// Renders animation on fixed position.
        /// </summary>
        /// <param name="dt">Time passed from last invoke</param>
        /// <param name="sb">Spritebatch to draw animation</param>
        public void Draw(float dt, ref SpriteBatch sb,  Color RenderCol, float rotation, Vector2 center, float scale, SpriteEffects effect, float Depth)
        {
            if (!Render_If_Paused && !Animate) return;
            Update(dt);
            sb.Draw(_SpriteSheet, _Position, _Render_Rectangle, RenderCol, rotation, center, scale, effect, Depth);
        }
        /// <summary>
        /// Renders animation on specific position.
        /// </summary>
        /// <param name="dt">Time passed from last invoke</param>
        /// <param name="sb">Spritebatch to draw animation</param>
        /// <param name="Pos">The position to draw animation in it.</param>
        public void Draw(float dt, ref SpriteBatch sb, Vector2 Pos)
        {
            if (!Render_If_Paused && !Animate) return;
            Update(dt);
            sb.Draw(_SpriteSheet, Pos, _Render_Rectangle, Color.White);
        }

        /// <summary>
        /// Renders animation on specific position.
        /// </summary>
        /// <param name="dt">Time passed from last invoke</param>
        /// <param name="sb">Spritebatch to draw animation</param>
        /// <param name="Pos">The position to draw animation in it.</param>
        public void Draw(float dt, ref SpriteBatch sb, Vector2 Pos, Color RenderCol, float rotation, Vector2 center, float scale, SpriteEffects effect, float Depth)
        {
            if (!Render_If_Paused && !Animate) return;
            Update(dt);
            sb.Draw(_SpriteSheet, Pos, _Render_Rectangle, RenderCol, rotation, center, scale, effect, Depth);
        }

        /// <summary>
        /// Renders animation on specific position.
        /// </summary>
        /// <param name="sb">The spritebatch to draw animation in it.</param>
        public void Draw(ref SpriteBatch sb, Vector2 Pos, Color RenderCol)
        {
            if (!Render_If_Paused && !Animate) return;
            sb.Draw(_SpriteSheet, Pos, _Render_Rectangle, RenderCol);
        }
        /// <summary>
        /// Renders animation on specific position.
        /// </summary>
        /// <param name="sb">The spritebatch to draw animation in it.</param>
        public void Draw(ref SpriteBatch sb, Vector2 Pos, Color RenderCol, float rotation, Vector2 center, float scale, SpriteEffects effect, float Depth)
        {
            if (!Render_If_Paused && !Animate) return;
            sb.Draw(_SpriteSheet, Pos, _Render_Rectangle, RenderCol, rotation, center, scale, effect, Depth);
        }
        /// <summary>
        /// Renders animation on last camera and position
        /// </summary>
        /// <param name="sb">The spritebatch to draw animation in it.</param>
        /// <param name="RenderCol">The color for to shade animation</param>
        /// <param name="Camera">The Camera value of your camera</param>
        public void Draw(ref SpriteBatch sb, Color RenderCol, Vector2 Camera)
        {
            if (!Render_If_Paused && !Animate) return;
            // Subtracting the camera turns world position into screen position.
            sb.Draw(_SpriteSheet, _Position - Camera, _Render_Rectangle, RenderCol);
        }
        /// <summary>
        /// Renders animation on last camera and position
        /// </summary>
        /// <param name="sb">The spritebatch to draw animation in it.</param>
        /// <param name="RenderCol">The color for to shade animation</param>
        /// <param name="Camera">The Camera value of your camera</param>
        public void Draw(ref SpriteBatch sb, Color RenderCol, float rotation, Vector2 center, float scale, SpriteEffects effect, float Depth, Vector2 Camera)
        {
            if (!Render_If_Paused && !Animate) return;
            sb.Draw(_SpriteSheet, _Position - Camera, _Render_Rectangle, RenderCol,rotation,center,scale,effect,Depth);
        }

        /// <summary>
        /// Render the specified frame from spritesheet on last Position
        /// </summary>
        /// <param name="sb">The spritebatch to draw frame</param>
        /// <param name="frame">The frame to be rendered</param>
        public void DrawFrame(ref SpriteBatch sb, int frame)
        {
            // The source x is frame times frame width, with no range check. This ignores
            // CurrentFrame and the animation state, and it draws even when paused.
            sb.Draw(_SpriteSheet, _Position, new Rectangle(frame * _Render_Rectangle.Width, _Render_Rectangle.Y, _Render_Rectangle.Width, _Render_Rectangle.Height), Color.White);
        }

        /// <summary>
        /// Render the specified frame from spritesheet on last Position
        /// </summary>
        /// <param name="sb">The spritebatch to draw frame</param>
        /// <param name="frame">The frame to be rendered</param>
        /// <param name="Camera">The Camera of current Scene to draw frame on</param>
        public void DrawFrame(ref SpriteBatch sb, int frame, Vector2 Camera)
        {
            sb.Draw(_SpriteSheet, _Position - Camera, new Rectangle(frame * _Render_Rectangle.Width, _Render_Rectangle.Y, _Render_Rectangle.Width, _Render_Rectangle.Height), Color.White);
        }

        /// <summary>
        /// Render the specified frame from spritesheet on specific position
        /// </summary>
        /// <param name="sb">The spritebatch to draw frame</param>
        /// <param name="frame">The frame to be rendered</param>
        public void DrawFrame(ref SpriteBatch sb, Vector2 Pos, int frame)
        {
            sb.Draw(_SpriteSheet, Pos, new Rectangle(frame * _Render_Rectangle.Width, _Render_Rectangle.Y, _Render_Rectangle.Width, _Render_Rectangle.Height), Color.White);
        }

        /// <summary>
        /// Render the specified frame from spritesheet on last Position
        /// </summary>
        /// <param name="sb">The spritebatch to draw frame</param>
        /// <param name="frame">The frame to be rendered</param>
        /// <param name="Camera">The Camera of current Scene to draw frame on</param>
        /// <param name="RenderCol">The color for to shade animation</param>
        public void DrawFrame(ref SpriteBatch sb, int frame, Vector2 Camera, Color RenderCol)
        {
            sb.Draw(_SpriteSheet, _Position - Camera, new Rectangle(frame * _Render_Rectangle.Width, _Render_Rectangle.Y, _Render_Rectangle.Width, _Render_Rectangle.Height), RenderCol);
        }

        /// <summary>
        /// Render the specified frame from spritesheet on last Position
        /// </summary>
        /// <param name="sb">The spritebatch to draw frame</param>
        /// <param name="frame">The frame to be rendered</param>
        /// <param name="RenderCol">The color for to shade animation</param>
        public void DrawFrame(ref SpriteBatch sb, int frame, Color RenderCol, float rotation, Vector2 center, float scale, SpriteEffects effect, float Depth)
        {
            sb.Draw(_SpriteSheet, _Position, new Rectangle(frame * _Render_Rectangle.Width, _Render_Rectangle.Y, _Render_Rectangle.Width, _Render_Rectangle.Height), RenderCol, rotation, center, scale, effect, Depth);
        }

        /// <summary>
        /// Render the specified frame from spritesheet on last Position
        /// </summary>
        /// <param name="sb">The spritebatch to draw frame</param>
        /// <param name="frame">The frame to be rendered</param>
        /// <param name="Camera">The Camera of current Scene to draw frame on</param>
        /// <param name="RenderCol">The color for to shade animation</param>
        public void DrawFrame(ref SpriteBatch sb, int frame, Vector2 Camera, Color RenderCol, float rotation, Vector2 center, float scale, SpriteEffects effect, float Depth)
        {
            sb.Draw(_SpriteSheet, _Position - Camera, new Rectangle(frame * _Render_Rectangle.Width, _Render_Rectangle.Y, _Render_Rectangle.Width, _Render_Rectangle.Height), RenderCol, rotation, center, scale, effect, Depth);
        }
        
        /// <summary>
        /// Render the specified frame from spritesheet on specific position
        /// </summary>
        /// <param name="sb">The spritebatch to draw frame</param>
        /// <param name="effect">Should the image be flipped? horizontal/Vertical/none</param>
        /// <param name="frame">The frame to be rendered</param>
        /// <param name="Pos">The position of animation</param>
        /// <param name="RenderCol">The color for to shade animation</param>
        /// <param name="rotation">In radian value</param>
        /// <param name="center">The center point for to roatate around</param>
        /// <param name="scale">The scale of animation</param>

        public void DrawFrame(ref SpriteBatch sb, Vector2 Pos, int frame, Color RenderCol, float rotation, Vector2 center, float scale, SpriteEffects effect, float Depth)
        {
            sb.Draw(_SpriteSheet, Pos, new Rectangle(frame * _Render_Rectangle.Width, _Render_Rectangle.Y, _Render_Rectangle.Width, _Render_Rectangle.Height), RenderCol, rotation, center, scale, effect, Depth);
        }

        #endregion

    }
}
