// Stand-in for the Xbox 360 controller. Game1 pauses the climb whenever the pad is not connected,
// so this .NET startup hook (set with DOTNET_STARTUP_HOOKS in the README's run command; no game
// code calls it) attaches an SDL virtual game controller once MonoGame has started SDL. It is
// connected and never pressed, so the keyboard plays.
using System;
using System.Runtime.InteropServices;
using System.Threading;

internal class StartupHook
{
    const uint SDL_INIT_GAMECONTROLLER = 0x2000;
    const int SDL_JOYSTICK_TYPE_GAMECONTROLLER = 1;

    delegate uint WasInit(uint flags);
    delegate int JoystickAttachVirtual(int type, int naxes, int nbuttons, int nhats);

    public static void Initialize()
    {
        Thread attach = new Thread(() =>
        {
            // The name finds SDL only once MonoGame has loaded its own copy of it.
            IntPtr sdl;
            while (!NativeLibrary.TryLoad("libSDL2-2.0.so.0", out sdl))
                Thread.Sleep(50);
            WasInit wasInit = Marshal.GetDelegateForFunctionPointer<WasInit>(NativeLibrary.GetExport(sdl, "SDL_WasInit"));
            while (wasInit(SDL_INIT_GAMECONTROLLER) == 0)
                Thread.Sleep(50);
            Marshal.GetDelegateForFunctionPointer<JoystickAttachVirtual>(NativeLibrary.GetExport(sdl, "SDL_JoystickAttachVirtual"))(
                SDL_JOYSTICK_TYPE_GAMECONTROLLER, 6, 15, 0);
        });
        attach.IsBackground = true;
        attach.Start();
    }
}
