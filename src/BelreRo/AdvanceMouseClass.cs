/*
 * Polls the mouse once per Update and derives per-frame click, hold, double-click and wheel flags,
 * plus the pointer position on screen and shifted by the camera. Click edges and the wheel change
 * compare against state saved at the end of the previous Update, so Update must run once each
 * frame before the flags are read. SetState toggles the radial menu window, and Draw paints the
 * cursor at the screen position.
 */
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace BelreRo
{
    public class AdvanceMouseClass
    {
        #region Mouse variables
        public Vector2 Screen_Pos;
        public Vector2 Editor_Pos;
        public Texture2D Cursor;

        private Vector2 ScreenCenter = new Vector2(640, 360);
        private Vector2 Center;

        private MouseState mouse;
        private MouseState lastmouse;
        public bool ClickedL;
        public bool ClickedR;
        public bool ClickedM;
        public bool HoldL;
        public bool HoldR;
        public bool HoldM;
        public bool DoubbleClickedL;
        /// <summary>
        /// The last call's notches minus this call's notches: going from 3 to 5 notches gives -2.
        /// </summary>
        public int WheelChangeBy;
        public int WheelValue;
        private int LastWheelValue;
        /// <summary>
        /// Set to 300 on each left press and reduced by dt; another left press while it is above
        /// zero is a double click.
        /// </summary>
        private float _TimeSinceLast_L_Clicked;
        /// <summary>
        /// Editor position where the current hold began; Vector2.Zero stands for no hold, so a hold
        /// starting exactly at zero is taken again on later frames.
        /// </summary>
        public Vector2 Editor_Hold_Pos;
        #endregion

        #region Mouse RadialMenu
        public bool ShowWindow;
        public bool FirstShow;
        public MouseStates state = MouseStates.None;
        /// <summary>
        /// None closes the window and clears FirstShow; any other state opens it and marks it
        /// freshly shown.
        /// </summary>
        public void SetState(MouseStates S)
        {
            state = S;
            if (S == MouseStates.None)
            {
                ShowWindow = false;
                FirstShow = false;
            }
            else
            {
                ShowWindow = true;
                FirstShow = true;
            }
        }
        #endregion
        #region Constructor & Initializer

        public AdvanceMouseClass(ContentManager Content)
        {

        }
        #endregion
        #region Update & Drawing
        public void Update(ref Vector2 Cam, ref float dt)
        {
            mouse = Mouse.GetState();
            WheelValue = mouse.ScrollWheelValue / 120;
            WheelChangeBy = -WheelValue + LastWheelValue;
            Screen_Pos = new Vector2(mouse.X, mouse.Y);
            Editor_Pos = Screen_Pos;
            Editor_Pos.X -= Cam.X;
            // Example: the mouse at (100, 50) with Cam at (30, 20) gives an editor position of
            // (70, 70).
            Editor_Pos.Y += Cam.Y;

            ClickedL = false;
            ClickedM = false;
            ClickedR = false;
            DoubbleClickedL = false;
            HoldL = false;
            HoldM = false;
            HoldR = false;
            if (mouse.LeftButton == ButtonState.Pressed)
            {
                HoldL = true;
                // Records where a hold began only on its first frame; the value is kept until all
                // three buttons are up.
                if (Editor_Hold_Pos == Vector2.Zero)
                {
                    Editor_Hold_Pos = Editor_Pos;
                }
            }
            if (mouse.MiddleButton == ButtonState.Pressed)
            {
                HoldM = true;
                if (Editor_Hold_Pos == Vector2.Zero)
                {
                    Editor_Hold_Pos = Editor_Pos;
                }
            }
            if (mouse.RightButton == ButtonState.Pressed)
            {
                HoldR = true;
                if (Editor_Hold_Pos == Vector2.Zero)
                {
                    Editor_Hold_Pos = Editor_Pos;
                }
            }

            if (mouse.LeftButton == ButtonState.Pressed && lastmouse.LeftButton == ButtonState.Released)
            {
                if (_TimeSinceLast_L_Clicked > 0)
                {
                    DoubbleClickedL = true;
                    // Zeroed here but set back to 300 just below, so a third quick press also
                    // reports a double click.
                    _TimeSinceLast_L_Clicked = 0;
                }
                ClickedL = true;
                _TimeSinceLast_L_Clicked = 300;
            }
            if (mouse.MiddleButton == ButtonState.Pressed && lastmouse.MiddleButton == ButtonState.Released)
            {
                ClickedM = true;
            }
            if (mouse.RightButton == ButtonState.Pressed && lastmouse.RightButton == ButtonState.Released)
            {
                ClickedR = true;
            }
            if (!HoldL && !HoldM && !HoldR)
            {
                Editor_Hold_Pos = Vector2.Zero;
            }
            if (_TimeSinceLast_L_Clicked > 0)
            {
                _TimeSinceLast_L_Clicked -= dt;
            }
            // Saved last so the next call measures the wheel change and click edges against this
            // frame.
            LastWheelValue = WheelValue;
            lastmouse = mouse;
        }

        public void Draw(ref SpriteBatch sb)
        {
            sb.Draw(Cursor, Screen_Pos, Color.White);
        }
        #endregion
    }
}
