using System;

namespace BelreRo.Networking
{
    /// <summary>
    /// Kinds of networked data; EndOfDate marks the end of a packet.
    /// </summary>
    public enum Date_Type
    {
        Score, Admin_Score, Object, EndOfDate,
    }
}
