/*
 * Plain data holder for one upgrade: its type byte, world position and a used flag.
 */
using Microsoft.Xna.Framework;
namespace Robot_2
{
    public class UpgradeClass
    {
        public byte type;
        public Vector2 Pos;
        public bool used;
        public UpgradeClass(Vector2 startpos, byte thetype)
        {
            Pos = startpos;
            type = thetype;
        }
    }
}
