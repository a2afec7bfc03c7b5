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

        public GameRun()
        {
            StorageDevice.Folder = Storage.Path;
            Guide.SimulateTrialMode = true;
            for (PlayerIndex i = PlayerIndex.One; i <= PlayerIndex.Four; i++)
                Gamer.SignedInGamers.SignOut(i);
            Game = new Game1();
            Frames(5);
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
                Game.RunOneFrame();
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

        public void Dispose()
        {
            Game.Dispose();
            Storage.Dispose();
        }
    }
}
