// Stand-in for System Link / LIVE sessions (Microsoft.Xna.Framework.Net), which need the Xbox
// network services. Sessions live in this process: one created here can be found and joined from
// here, by a signed-in gamer who is in no session yet. Each member holds its own NetworkSession;
// SendData hands the packet to the target gamer, and events are raised by NetworkSession.Update.
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Storage;

namespace Microsoft.Xna.Framework.Net
{
    /// <summary>
    /// Only PlayerMatch exists here. The library also has Local, SystemLink and Ranked session
    /// types.
    /// </summary>
    public enum NetworkSessionType { PlayerMatch }

    /// <summary>
    /// Only ReliableInOrder exists here. The library also offers None, Reliable, InOrder and Chat.
    /// </summary>
    public enum SendDataOptions { ReliableInOrder }

    public class PacketWriter : BinaryWriter
    {
        public PacketWriter() : base(new MemoryStream()) { }

        internal byte[] Take()
        {
            MemoryStream stream = (MemoryStream)BaseStream;
            byte[] data = stream.ToArray();
            stream.SetLength(0);
            return data;
        }
    }

    public class PacketReader : BinaryReader
    {
        public PacketReader() : base(new MemoryStream()) { }

        internal void Fill(byte[] data)
        {
            MemoryStream stream = (MemoryStream)BaseStream;
            stream.SetLength(0);
            stream.Write(data, 0, data.Length);
            stream.Position = 0;
        }
    }

    public class NetworkGamer
    {
        internal NetworkGamer(SignedInGamer gamer)
        {
            Gamertag = gamer.Gamertag;
            SignedInGamer = gamer;
        }

        internal readonly SignedInGamer SignedInGamer;
        public string Gamertag { get; private set; }
        public bool IsReady { get; set; }
    }

    public class LocalNetworkGamer : NetworkGamer
    {
        internal LocalNetworkGamer(SignedInGamer gamer) : base(gamer) { }

        readonly Queue<KeyValuePair<NetworkGamer, byte[]>> inbox = new Queue<KeyValuePair<NetworkGamer, byte[]>>();

        public bool IsDataAvailable { get { lock (inbox) return inbox.Count > 0; } }

        /// <summary>Delivers what the writer holds to the recipient and empties the writer.</summary>
        public void SendData(PacketWriter data, SendDataOptions options, NetworkGamer recipient)
        {
            // The options argument is ignored, and the packet sits in the recipient's queue at
            // once, with none of the delivery choices the library makes from those options.
            byte[] packet = data.Take();
            LocalNetworkGamer target = (LocalNetworkGamer)recipient;
            lock (target.inbox)
                target.inbox.Enqueue(new KeyValuePair<NetworkGamer, byte[]>(this, packet));
        }

        /// <summary>Puts the next packet into the reader; returns its length.</summary>
        public int ReceiveData(PacketReader data, out NetworkGamer sender)
        {
            KeyValuePair<NetworkGamer, byte[]> packet;
            lock (inbox)
                packet = inbox.Dequeue();
            sender = packet.Key;
            data.Fill(packet.Value);
            return packet.Value.Length;
        }
    }

    public class GamerCollection<T> : List<T> where T : NetworkGamer { }

    /// <summary>
    /// These event arguments carry no gamer, unlike the library's GamerJoinedEventArgs and
    /// GamerLeftEventArgs, which name the gamer who joined or left.
    /// </summary>
    public class GamerJoinedEventArgs : EventArgs { }

    public class GamerLeftEventArgs : EventArgs { }

    public class GameStartedEventArgs : EventArgs { }

    public class GameEndedEventArgs : EventArgs { }

    public class AvailableNetworkSession
    {
        internal AvailableNetworkSession(SharedSession session)
        {
            Session = session;
            HostGamertag = session.Members[0].LocalGamers[0].Gamertag;
        }

        internal readonly SharedSession Session;
        public string HostGamertag { get; private set; }
    }

    public class AvailableNetworkSessionCollection : List<AvailableNetworkSession> { }

    /// <summary>The one session that all its members' NetworkSession objects look at.</summary>
    class SharedSession
    {
        public static readonly List<SharedSession> Open = new List<SharedSession>();

        public readonly List<NetworkSession> Members = new List<NetworkSession>();
        public int MaxGamers;
        public bool Started;

        /// <summary>The first signed-in gamer who is in no open session, or null.</summary>
        public static SignedInGamer FreeGamer()
        {
            for (PlayerIndex i = PlayerIndex.One; i <= PlayerIndex.Four; i++)
            {
                SignedInGamer gamer = Gamer.SignedInGamers[i];
                if (gamer != null && !Open.Exists(s => s.Members.Exists(m => m.LocalGamers[0].SignedInGamer == gamer)))
                    return gamer;
            }
            return null;
        }

        public void Raise(Action<NetworkSession> raise)
        {
            foreach (NetworkSession member in Members)
                member.Pending.Add(raise);
        }
    }

    public class NetworkSession : IDisposable
    {
        readonly SharedSession shared;
        internal readonly List<Action<NetworkSession>> Pending = new List<Action<NetworkSession>>();

        NetworkSession(SharedSession session, SignedInGamer gamer)
        {
            shared = session;
            LocalGamers.Add(new LocalNetworkGamer(gamer));
        }

        public event EventHandler<GamerJoinedEventArgs> GamerJoined;
        public event EventHandler<GamerLeftEventArgs> GamerLeft;
        public event EventHandler<GameStartedEventArgs> GameStarted;
        public event EventHandler<GameEndedEventArgs> GameEnded;

        /// <summary>
        /// This value is stored but never read. When the first member disposes, the next one
        /// becomes IsHost here whatever it says, while the library ends a session whose host leaves
        /// unless migration is allowed.
        /// </summary>
        public bool AllowHostMigration { get; set; }
        public bool AllowJoinInProgress { get; set; }
        public bool IsDisposed { get; private set; }
        public GamerCollection<LocalNetworkGamer> LocalGamers { get; } = new GamerCollection<LocalNetworkGamer>();

        public GamerCollection<NetworkGamer> RemoteGamers
        {
            get
            {
                GamerCollection<NetworkGamer> remote = new GamerCollection<NetworkGamer>();
                lock (SharedSession.Open)
                    foreach (NetworkSession member in shared.Members)
                        if (member != this)
                            remote.AddRange(member.LocalGamers);
                return remote;
            }
        }

        public bool IsHost { get { lock (SharedSession.Open) return shared.Members.Count > 0 && shared.Members[0] == this; } }

        public bool IsEveryoneReady
        {
            get { lock (SharedSession.Open) return shared.Members.TrueForAll(m => m.LocalGamers[0].IsReady); }
        }

        public static IAsyncResult BeginCreate(NetworkSessionType sessionType, int maxLocalGamers, int maxGamers, AsyncCallback callback, object asyncState)
        {
            // The sessionType and maxLocalGamers arguments are ignored here. The session is made
            // only when EndCreate runs the work, not in the background as in the library.
            return CompletedResult.Complete(callback, asyncState, () =>
            {
                lock (SharedSession.Open)
                {
                    SignedInGamer gamer = SharedSession.FreeGamer();
                    if (gamer == null)
                        throw new InvalidOperationException("No signed-in gamer is free to host a session.");
                    SharedSession session = new SharedSession() { MaxGamers = maxGamers };
                    NetworkSession host = new NetworkSession(session, gamer);
                    session.Members.Add(host);
                    SharedSession.Open.Add(session);
                    return host;
                }
            });
        }

        public static NetworkSession EndCreate(IAsyncResult result)
        {
            return (NetworkSession)CompletedResult.End(result);
        }

        /// <summary>Finds the sessions still in their lobby with room, when a gamer is free to join.</summary>
        public static IAsyncResult BeginFind(NetworkSessionType sessionType, int maxLocalGamers, object searchProperties, AsyncCallback callback, object asyncState)
        {
            // The sessionType, maxLocalGamers and searchProperties arguments are ignored here.
            // Only sessions in this process are searched, not the network.
            return CompletedResult.Complete(callback, asyncState, () =>
            {
                AvailableNetworkSessionCollection found = new AvailableNetworkSessionCollection();
                lock (SharedSession.Open)
                    if (SharedSession.FreeGamer() != null)
                        foreach (SharedSession session in SharedSession.Open)
                            if (!session.Started && session.Members.Count < session.MaxGamers)
                                found.Add(new AvailableNetworkSession(session));
                return found;
            });
        }

        public static AvailableNetworkSessionCollection EndFind(IAsyncResult result)
        {
            return (AvailableNetworkSessionCollection)CompletedResult.End(result);
        }

        public static IAsyncResult BeginJoin(AvailableNetworkSession availableSession, AsyncCallback callback, object asyncState)
        {
            return CompletedResult.Complete(callback, asyncState, () =>
            {
                lock (SharedSession.Open)
                {
                    SharedSession session = availableSession.Session;
                    SignedInGamer gamer = SharedSession.FreeGamer();
                    if (gamer == null || session.Started || !SharedSession.Open.Contains(session) || session.Members.Count >= session.MaxGamers)
                        throw new InvalidOperationException("The session can no longer be joined.");
                    NetworkSession joined = new NetworkSession(session, gamer);
                    session.Raise(m => { if (m.GamerJoined != null) m.GamerJoined(m, new GamerJoinedEventArgs()); });
                    session.Members.Add(joined);
                    return joined;
                }
            });
        }

        public static NetworkSession EndJoin(IAsyncResult result)
        {
            return (NetworkSession)CompletedResult.End(result);
        }

        public void StartGame()
        {
            lock (SharedSession.Open)
            {
                shared.Started = true;
                shared.Raise(m => { if (m.GameStarted != null) m.GameStarted(m, new GameStartedEventArgs()); });
            }
        }

        public void EndGame()
        {
            lock (SharedSession.Open)
            {
                shared.Started = false;
                shared.Raise(m => { if (m.GameEnded != null) m.GameEnded(m, new GameEndedEventArgs()); });
            }
        }

        /// <summary>Raises the events that have come to this member since the last update.</summary>
        public void Update()
        {
            List<Action<NetworkSession>> raise;
            lock (SharedSession.Open)
            {
                raise = new List<Action<NetworkSession>>(Pending);
                Pending.Clear();
            }
            foreach (Action<NetworkSession> action in raise)
                action(this);
        }

        public void Dispose()
        {
            lock (SharedSession.Open)
            {
                if (IsDisposed)
                    return;
                IsDisposed = true;
                shared.Members.Remove(this);
                if (shared.Members.Count == 0)
                    SharedSession.Open.Remove(shared);
                shared.Raise(m => { if (m.GamerLeft != null) m.GamerLeft(m, new GamerLeftEventArgs()); });
            }
        }
    }
}
