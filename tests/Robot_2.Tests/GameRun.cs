using System;
using System.Collections.Generic;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

namespace Robot_2.Tests
{
    /// <summary>
    /// The real Game1, one frame at a time, with the keyboard it reads and storage in a temp folder.
    /// </summary>
    sealed class GameRun : IDisposable
    {
        public readonly Game1 Game;
        public readonly TempFolder Storage = new TempFolder();

        readonly object platform;
        readonly MethodInfo pumpEvents;

        /// <param name="pad">attach the stand-in controller, as the README's run command does</param>
        public GameRun(bool pad = false)
        {
            StorageDevice.Folder = Storage.Path;
            Guide.SimulateTrialMode = true;
            for (PlayerIndex i = PlayerIndex.One; i <= PlayerIndex.Four; i++)
                Gamer.SignedInGamers.SignOut(i);
            if (pad)
                typeof(ProjectMercury.ParticleEffect).Assembly.GetType("StartupHook").GetMethod("Initialize").Invoke(null, null);
            Game = new Game1();
            // RunOneFrame does not read SDL's events, where a controller is announced.
            platform = typeof(Game).GetField("Platform", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Game);
            pumpEvents = platform.GetType().GetMethod("SdlRunLoop", BindingFlags.NonPublic | BindingFlags.Instance);
            Frames(5);
            for (int i = 0; pad && i < 100 && !GamePad.GetState(PlayerIndex.One).IsConnected; i++)
                Frames(1);
        }

        /// <summary>The keys the game reads as held down (MonoGame's own keyboard list).</summary>
        public static void Hold(params Keys[] held)
        {
            typeof(Keyboard).GetMethod("SetKeys", BindingFlags.NonPublic | BindingFlags.Static)
                .Invoke(null, new object[] { new List<Keys>(held) });
        }

        public void Frames(int count, params Keys[] held)
        {
            Hold(held);
            for (int i = 0; i < count; i++)
            {
                pumpEvents.Invoke(platform, null);
                Game.RunOneFrame();
            }
        }

        public void Press(params Keys[] keys)
        {
            Frames(1, keys);
            Frames(1);
        }

        /// <summary>Enter on the splash, then the second of play before the profile signs in.</summary>
        public void Claim()
        {
            Press(Keys.Enter);
            Frames(70);
        }

        /// <summary>Claims the game and starts the climb from Section One, past "Get Ready" and with no tutorials.</summary>
        public void StartClimb()
        {
            Claim();
            Game.ShowTutorial = false;
            Press(Keys.Enter);
            Press(Keys.Enter);
            Frames(130);
        }

        public void Dispose()
        {
            Game.Dispose();
            Storage.Dispose();
        }
    }
}
