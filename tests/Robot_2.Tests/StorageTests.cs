/*
 * Drives GetDeviceClass frame by frame: getdevice asks for a device and each Update, given a
 * made-up game time, moves the pick forward. As the asserts show, GotDevice is 0 while waiting, 1
 * when the selector failed, and 2 once MainDevice holds a device.
 */
using System;
using System.IO;
using BelreRo.Storage;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Storage;
using Xunit;

namespace Robot_2.Tests
{
    public class StorageTests
    {
        /// <summary>
        /// The total time passed is what the handler's delay is measured against; the elapsed time
        /// stays a fixed 16 ms.
        /// </summary>
        static void Update(GetDeviceClass handler, double ms)
        {
            GameTime time = new GameTime(TimeSpan.FromMilliseconds(ms), TimeSpan.FromMilliseconds(16));
            handler.Update(PlayerIndex.One, ref time);
        }

        [Fact]
        public void A_requested_device_is_chosen_after_100_ms()
        {
            using (TempFolder folder = new TempFolder())
            {
                StorageDevice.Folder = folder.Path;
                GetDeviceClass handler = new GetDeviceClass();
                handler.getdevice(PlayerIndex.One);
                Update(handler, 1000);
                // Only 50 ms after the first Update at 1000, so nothing is picked yet; at 1150,
                // 150 ms have passed.
                Update(handler, 1050);
                Assert.Equal(0, handler.GotDevice);

                Update(handler, 1150);
                Assert.Equal(2, handler.GotDevice);
                Assert.True(handler.MainDevice.IsConnected);

                // A device removed after the pick is asked for again.
                Directory.Delete(folder.Path);
                // By 1400 the handler has picked a connected device again.
                Update(handler, 1200);
                Update(handler, 1250);
                Update(handler, 1400);
                Assert.Equal(2, handler.GotDevice);
                Assert.True(handler.MainDevice.IsConnected);

                handler.Clear();
                Assert.Equal(0, handler.GotDevice);
                Assert.Null(handler.MainDevice);
            }
        }

        [Fact]
        public void A_cancelled_selector_is_not_shown_again_until_asked()
        {
            using (TempFolder folder = new TempFolder())
            {
                string file = Path.Combine(folder.Path, "file");
                File.WriteAllText(file, "");
                // The device path lies under an ordinary file, so the selector fails and GotDevice
                // becomes 1 with no device.
                StorageDevice.Folder = Path.Combine(file, "device");
                GetDeviceClass handler = new GetDeviceClass();
                handler.getdevice(PlayerIndex.One);
                Update(handler, 0);
                Update(handler, 200);
                Assert.Equal(1, handler.GotDevice);
                Assert.Null(handler.MainDevice);

                StorageDevice.Folder = folder.Path;
                // A valid folder alone does not start a retry; only the next getdevice does, after
                // which two Updates 200 ms apart give 2.
                Update(handler, 400);
                Assert.Equal(1, handler.GotDevice);

                handler.getdevice(PlayerIndex.One);
                Update(handler, 600);
                Update(handler, 800);
                Assert.Equal(2, handler.GotDevice);
            }
        }
    }
}
