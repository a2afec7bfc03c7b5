/*
 * Base for network packets; subclasses override the empty Write and Read to serialize their
 * fields.
 */
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Content;

namespace BelreRo.Networking
{
    //The Basic Packet type
    public class Packet
    {
        public Date_Type _Type;

        public virtual void Write(ref PacketWriter Pw) { }
        public virtual void Read(ref PacketReader Pr) { }
    }
}
