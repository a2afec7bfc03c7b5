/*
 * Draws a full-screen colour mask whose strength follows elapsed time. FadeTo or FadeFrom sets the
 * colour and length and resets the clock, Update adds dt and recomputes the fraction, and Draw
 * tints the mask texture by that fraction. LoadContent must run before Draw so the texture exists.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace BelreRo
{
    public class GameTransistionsClass
    {
        /// <summary>
        /// The texture to draw that covers the screen
        /// </summary> 
        private Texture2D ScreenMaskTexture;
        private TransistionType _Type;
        private float Percentage_Compleate
        {
            get { return _Percentage_Of_Task_Compleate; }
        }
        private float _Time_To_Compleate_Task;
        private float _Total_Running_Time_Of_Task;
        private float _Percentage_Of_Task_Compleate;
        private Color FadeColour;

        public void LoadContent(Microsoft.Xna.Framework.Content.ContentManager Content)
        {
            ScreenMaskTexture = Content.Load<Texture2D>("imgs\\belrero\\mask");
        }
        public void FadeTo(Color Colour, float AmountOfTime)
        {
            FadeColour = Colour;
            _Time_To_Compleate_Task = AmountOfTime;
            _Total_Running_Time_Of_Task = 0;
            _Type = TransistionType.Fade_To;
        }
        public void FadeFrom(Color Colour, float AmountOfTime)
        {
            FadeColour = Colour;
            _Time_To_Compleate_Task = AmountOfTime;
            _Total_Running_Time_Of_Task = 0;
            _Type = TransistionType.Fade_From;
        }
        public void Update(float dt)
        {
            switch (_Type)
            {
                case TransistionType.Fade_To:
                    _Total_Running_Time_Of_Task += dt;
                    // The fraction is elapsed time divided by the length, in the same units as dt,
                    // and is not capped at 1; a length of 1000 with 250 elapsed gives 0.25.
                    // AmountOfTime must not be zero.
                    _Percentage_Of_Task_Compleate = (_Total_Running_Time_Of_Task / _Time_To_Compleate_Task);
                    break;
                case TransistionType.Fade_From:
                    _Total_Running_Time_Of_Task += dt;
                    _Percentage_Of_Task_Compleate = (_Total_Running_Time_Of_Task / _Time_To_Compleate_Task);
                    break;
            }
        }
        public void Draw(SpriteBatch sb)
        {
            switch (_Type)
            {
                case TransistionType.Fade_To:
                    // The colour times the fraction scales the tint, so the mask goes from
                    // transparent to full colour; at 0.25 it draws at a quarter strength over a
                    // fixed 1280 by 720 rectangle.
                    sb.Draw(ScreenMaskTexture, new Rectangle(0, 0, 1280, 720), FadeColour * _Percentage_Of_Task_Compleate);
                    break;
                case TransistionType.Fade_From:
                    // This uses one minus the fraction, so at 0.25 the mask is at three quarters
                    // and clears as time runs out.
                    sb.Draw(ScreenMaskTexture, new Rectangle(0, 0, 1280, 720), FadeColour * (1 - _Percentage_Of_Task_Compleate));
                    break;
            }
        }
    }
}
