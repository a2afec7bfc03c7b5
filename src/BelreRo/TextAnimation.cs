using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace BelreRo
{
    /// <summary>
    /// Splits one string into per-letter units so each letter can be moved, rotated, scaled and
    /// coloured on its own; unit a always belongs to character a of _Text.
    /// </summary>
    public class TextAnimation
    {
        /// <summary>
        /// the string of text that needs to be animated
        /// </summary>
        public string _Text;
        /// <summary>
        /// The font used to draw the text
        /// </summary>
        public SpriteFont Font;
        /// <summary>
        /// The position of the text
        /// </summary>
        public Vector2 _Pos;
        /// <summary>
        /// This is a list of all the properties of each letter
        /// </summary>
        public TextAnimationUnit[] _Text_Animation;
        /// <summary>
        /// Initalise the text animation object
        /// </summary>
        /// <param name="GameFont">the font of the text</param>
        /// <param name="text">the text to be animated </param>
        /// <param name="StartPos">the position of the text</param>
        public TextAnimation(SpriteFont GameFont, string text, Vector2 StartPos)
        {
            _Pos = StartPos;
            _Text = text;
            Font = GameFont;
            // An empty string gives a zero-length array, and modifier constructors read element 0,
            // so a text object needs at least one letter before a modifier is attached.
            _Text_Animation = new TextAnimationUnit[text.Length];
            for (int a = 0; a < text.Length; a++)
            {
                // The offset is the width of all text before this letter plus half this letter's
                // size, and the origin is that same half size, so each letter turns and scales
                // about its own centre while sitting where it would in the whole string. For
                // example, if the text before 'c' measures 20 wide and 'c' is 10 by 16, the offset
                // is (25, 8) and the origin is (5, 8).
                _Text_Animation[a] = new TextAnimationUnit(text[a], new Vector2(Font.MeasureString(text.Substring(0, a)).X, 0) + (Font.MeasureString(text[a].ToString()) / 2), Font.MeasureString(text[a].ToString()) / 2);
                if (_Text_Animation[a]._T == 'i')// move the i over by 2 units so it lines up correctly
                {
                    _Text_Animation[a]._Pos_Off_Set.X += 2;
                }
            }
        }
        /// <summary>
        /// Another constructor
        /// </summary>
        /// <param name="GameFont">The font to be used</param>
        /// <param name="text">the text to be animated</param>
        /// <param name="StartPos">where the text is drawn from</param>
        /// <param name="Col">the colour of the text</param>
        public TextAnimation(SpriteFont GameFont, string text, Vector2 StartPos, Color Col)
        {
            _Pos = StartPos;
            _Text = text;
            Font = GameFont;
            _Text_Animation = new TextAnimationUnit[text.Length];
            for (int a = 0; a < text.Length; a++)
            {
                _Text_Animation[a] = new TextAnimationUnit(text[a], new Vector2(Font.MeasureString(text.Substring(0, a)).X, 0) + (Font.MeasureString(text[a].ToString()) / 2), Font.MeasureString(text[a].ToString()) / 2);
                // Colour modifiers read unit 0's colour as their start colour, so the colour given
                // here becomes their starting point.
                _Text_Animation[a].Colour = Col;
                if (_Text_Animation[a]._T == 'i')// move the i over by 2 units so it lines up correctly
                {
                    _Text_Animation[a]._Pos_Off_Set.X += 2;
                }
            }
        }

        /// <summary>
        /// This is a struct, so changes must go through the array element; a copied unit does not
        /// write back into the array.
        /// </summary>
        public struct TextAnimationUnit
        {
            /// <summary>
            /// The text this unit is showing
            /// </summary>
            public char _T;

            /// <summary>
            /// The offset of the text from the position _Pos
            /// </summary>
            public Vector2 _Pos_Off_Set;

            /// <summary>
            /// The rotation of the text
            /// </summary>
            public float _Rot;

            public Vector2 center;

            /// <summary>
            /// The scale of the text
            /// </summary>
            public float Scale;
            /// <summary>
            /// the colour of the text
            /// </summary>
            public Color Colour;

            /// <summary>
            /// A new unit starts unrotated, at scale 1 and opaque white.
            /// </summary>
            public TextAnimationUnit(char text, Vector2 offset, Vector2 cent)
            {
                _T = text;
                _Pos_Off_Set = offset;
                _Rot = 0;
                center = cent;
                Scale = 1;
                Colour = new Color(255, 255, 255, 255);
            }
        }
    }
}
