using System;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Content;

namespace BelreRo.Networking
{
    //A Simple Highscore packet
    public class Packet_Score : Packet
    {
        
        /// <summary>
        /// Packet for one score entry; the type code tells the reader whether fields follow.
        /// </summary>
        public HighScore Score;
        public string Level;
        public Packet_Score()
        {
            Score = new HighScore();
        }
        public override void Write(ref PacketWriter Pw)
        {
            // Wire codes: Score 0, Admin_Score 1, Object 2, EndOfDate 3; Read uses the same
            // mapping.
            int Type = 0;
            // Where the record below starts: a record that fails part way is taken back to here.
            long Start = Pw.BaseStream.Position;
            try
            {
                switch (_Type)
                {
                    case Date_Type.Score:
                        Type = 0;
                        break;
                    case Date_Type.Admin_Score:
                        Type = 1;
                        break;
                    case Date_Type.Object:
                        Type = 2;
                        //not used in server
                        break;
                    case Date_Type.EndOfDate:
                        Type = 3;
                        break;

                }
                // An end marker writes a blank record and then falls through, so the same type and
                // fields are written a second time below.
                if (_Type == Date_Type.EndOfDate)
                {
                    Pw.Write(Type);
                    Pw.Write("");
                    Pw.Write(0);
                    Pw.Write(false);
                    Pw.Write("");
                    Pw.Write("");
                    Pw.Write(0);
                    Start = Pw.BaseStream.Position;
                }
                //If input we write stuff out
                if (_Type != Date_Type.Object)
                {
                    //Type, Onhand is stuff the server uses
                    Pw.Write(Type);
                    Pw.Write(Level);

                    
                    // The date goes as a file time, a long, and Read reads it back as one.
                    Pw.Write(Score.Date.ToFileTime());
                    Pw.Write(Score.DeleteScore);
                    Pw.Write(Score.Name);
                    Pw.Write(Score.PrimaryKey);
                    Pw.Write(Score.Score);
                }
                //We write other stuff but its not used by the server
                //We may not bother to  do this in the future to save on bandwidth
                
            }
            catch
            {
                // A score with no level, or dated before file times begin, is left out whole, so
                // the reader never meets half a record.
                Pw.BaseStream.SetLength(Start);
            }
            base.Write(ref Pw);
        }
        public override void Read(ref PacketReader Pr)
        {
            try
            {
                int Type = Pr.ReadInt32();
            
                switch (Type)
                {
                    case 0:
                        _Type = Date_Type.Score;
                        break;
                    case 1:
                        _Type = Date_Type.Admin_Score;
                        break;
                    case 2:
                        _Type = Date_Type.Object;
                        //not used in client
                        break;
                    case 3:
                        _Type = Date_Type.EndOfDate;
                        break;
                }
                // End and Object records carry no fields on this side, so reading stops after the
                // type.
                if (Type == 3 /*End of Date*/)
                {
                    //That You are Done Reading Site EXIT
                    return;
                }
                if (Type == 2)
                {
                    //Not used in client side so just skip
                    return;
                }
                Level = Pr.ReadString();
                Score.Date = DateTime.FromFileTime(Pr.ReadInt64());
                Score.DeleteScore = Pr.ReadBoolean();
                Score.Name = Pr.ReadString();
                Score.PrimaryKey = Pr.ReadString();
                Score.Score = Pr.ReadDouble();
                // Every score from the network is marked shared.
                Score.Share = true;
            }
            catch
            {
                // Any read failure, such as a short packet, is treated as the end of data.
                _Type = Date_Type.EndOfDate;
            }
            base.Read(ref Pr);
        }
    }
}
