/*
 * Stores a background element's position and numeric Id, both set by the constructor; it has no
 * behavior beyond holding these two values.
 */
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
    public class BackgroundClass
    {
        public Vector2 Pos;
        public int Id = 0;
        public BackgroundClass(Vector2 startpos,int pic)
        {
            this.Pos = startpos;
            this.Id = pic;
        }
    }
}
