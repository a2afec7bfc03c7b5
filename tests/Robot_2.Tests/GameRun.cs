using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;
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

    /// <summary>
    /// An SDL virtual game controller of the test's own, attached once the game has started SDL:
    /// the test moves its left stick and reads what its motors were last told.
    /// </summary>
    sealed class VirtualPad
    {
        [StructLayout(LayoutKind.Sequential)]
        struct Description
        {
            public ushort Version, Type, Axes, Buttons, Hats, Vendor, Product, Padding;
            public uint ButtonMask, AxisMask;
            public IntPtr Name, UserData, Update, SetPlayerIndex, Rumble, RumbleTriggers, SetLED, SendEffect;
        }

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        delegate int RumbleMotors(IntPtr userData, ushort large, ushort small);

        [DllImport("libSDL2-2.0.so.0")]
        static extern int SDL_JoystickAttachVirtualEx(ref Description description);
        [DllImport("libSDL2-2.0.so.0")]
        static extern IntPtr SDL_JoystickOpen(int index);
        [DllImport("libSDL2-2.0.so.0")]
        static extern int SDL_JoystickSetVirtualAxis(IntPtr joystick, int axis, short value);

        readonly RumbleMotors rumble;
        readonly IntPtr joystick;
        public ushort Large, Small;

        public VirtualPad()
        {
            rumble = (data, large, small) => { Large = large; Small = small; return 0; };
            Description description = new Description() { Version = 1, Type = 1, Axes = 6, Buttons = 15, Rumble = Marshal.GetFunctionPointerForDelegate(rumble) };
            joystick = SDL_JoystickOpen(SDL_JoystickAttachVirtualEx(ref description));
        }

        /// <summary>SDL's left stick Y: -32768 is full up.</summary>
        public void LeftStickY(short value)
        {
            SDL_JoystickSetVirtualAxis(joystick, 1, value);
        }
    }
}
