// Stand-in for the Xbox LIVE gamer services (Microsoft.Xna.Framework.GamerServices), which only
// the console and the Windows XNA runtime had. Sign-in gives one local, offline profile on
// PlayerIndex.One named after the OS user; it is not on LIVE and has no privileges. The game is
// always a trial (unpaid); only a test's own call may change SimulateTrialMode.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Microsoft.Xna.Framework.GamerServices
{
    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game) : base(game) { }
    }

    public static class Guide
    {
        /// <summary>No system guide is ever drawn over the game.</summary>
        public static bool IsVisible { get { return false; } }

        /// <summary>What IsTrialMode answers: unpaid unless a test says otherwise.</summary>
        public static bool SimulateTrialMode = true;

        public static bool IsTrialMode { get { return SimulateTrialMode; } }

        /// <summary>Signs the local offline profile in on PlayerIndex.One.</summary>
        public static void ShowSignIn(int paneCount, bool onlineOnly)
        {
            if (!onlineOnly && Gamer.SignedInGamers[PlayerIndex.One] == null)
                Gamer.SignedInGamers.SignIn(new SignedInGamer(Environment.UserName, PlayerIndex.One, false));
        }

        /// <summary>There is no marketplace here: nothing is bought.</summary>
        public static void ShowMarketplace(PlayerIndex player) { }
    }

    public class GamerPrivileges
    {
        public bool AllowOnlineSessions { get; internal set; }
        public bool AllowPurchaseContent { get; internal set; }
    }

    public class Gamer
    {
        public string Gamertag { get; protected set; }

        public static SignedInGamerCollection SignedInGamers { get; } = new SignedInGamerCollection();
    }

    public class FriendGamer : Gamer
    {
        public FriendGamer(string gamertag) { Gamertag = gamertag; }
    }

    public class FriendCollection : List<FriendGamer> { }

    public class SignedInGamer : Gamer
    {
        /// <summary>A profile on LIVE may play online sessions; purchases stay refused.</summary>
        public SignedInGamer(string gamertag, PlayerIndex index, bool signedInToLive)
        {
            Gamertag = gamertag;
            PlayerIndex = index;
            IsSignedInToLive = signedInToLive;
            Privileges = new GamerPrivileges() { AllowOnlineSessions = signedInToLive };
        }

        public PlayerIndex PlayerIndex { get; private set; }
        public bool IsSignedInToLive { get; private set; }
        public GamerPrivileges Privileges { get; private set; }
        readonly FriendCollection friends = new FriendCollection();

        public FriendCollection GetFriends()
        {
            return friends;
        }
    }

    public class SignedInGamerCollection
    {
        readonly SignedInGamer[] gamers = new SignedInGamer[4];

        public int Count
        {
            get
            {
                lock (gamers)
                {
                    int count = 0;
                    foreach (SignedInGamer g in gamers)
                        if (g != null)
                            count++;
                    return count;
                }
            }
        }

        /// <summary>The gamer signed in on that controller, or null.</summary>
        public SignedInGamer this[PlayerIndex index]
        {
            get { lock (gamers) return gamers[(int)index]; }
        }

        public void SignIn(SignedInGamer gamer)
        {
            lock (gamers) gamers[(int)gamer.PlayerIndex] = gamer;
        }

        public void SignOut(PlayerIndex index)
        {
            lock (gamers) gamers[(int)index] = null;
        }
    }
}
