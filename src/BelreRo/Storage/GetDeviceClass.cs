/*
 * Gets an XNA storage device through the asynchronous device selector, driven by polling.
 * getdevice starts a request, and each Update call checks it; once 100 ms have passed with the
 * Guide closed, Update opens the selector, and findstoragedevice receives the result. GotDevice
 * reports the outcome and MainDevice holds the chosen device. A chosen device that later
 * disconnects starts a fresh request.
 */
#region
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.GamerServices;
#endregion
namespace BelreRo.Storage
{
    public class GetDeviceClass
    {
        TimeSpan devicetime = TimeSpan.Zero;
        public StorageDevice MainDevice;
        public byte GotDevice = 0; //0 = no, 1 = canceled, 2 = yes
        bool GetDeviceRequest = false;
        /// <summary>
        /// Set while a selector is open, so Update won't open a second one.
        /// </summary>
        bool SelectingDevice = false;
        /// <summary>
        /// Marks that devicetime holds the start of the current wait.
        /// </summary>
        bool firsttry = false;
        #region void Clear()
        public void Clear()
        {
            // Drops the device and any pending request, so getdevice must be called again before
            // Update asks for a device.
            GotDevice = 0;
            GetDeviceRequest = false;
            SelectingDevice = false;
            firsttry = false;
            MainDevice = null;
        }
        #endregion
        #region void Update
        public void Update(PlayerIndex curindex, ref GameTime time)
        {
            if (GotDevice == 0)
            {
                if (GetDeviceRequest && !SelectingDevice)
                {
                    if (!firsttry)
                    {
                        // The first poll after a request starts the 100 ms wait, and resetting
                        // firsttry restarts it.
                        devicetime = time.TotalGameTime;
                        firsttry = true;
                    }

                    // A device kept for a player who is no longer signed in is dropped, so the
                    // selector is shown again.
                    if (Gamer.SignedInGamers[curindex] == null && MainDevice != null)
                    {
                        MainDevice = null;
                    }
                    if (MainDevice == null || !MainDevice.IsConnected)
                    {
                        // For example, with the wait started at 5000 ms, the selector opens on the
                        // first poll after 5100 ms.
                        if (devicetime.TotalMilliseconds + 100 < time.TotalGameTime.TotalMilliseconds)
                        {
                            // While the Guide is shown, no selector is opened and the wait starts
                            // over on the next poll.
                            if (Guide.IsVisible)
                                firsttry = false;
                            else
                            {
                                // A failed call clears SelectingDevice and restarts the wait, so a
                                // later poll tries again.
                                try
                                {
                                    SelectingDevice = true;
                                    StorageDevice.BeginShowSelector(findstoragedevice, "getdevice");
                                }
                                catch
                                {
                                    SelectingDevice = false;
                                    firsttry = false;
                                }
                            }
                        }
                    }
                }
            }
            else if (MainDevice != null && GotDevice == 2 && !MainDevice.IsConnected)
            {
                // A device lost after a successful pick clears the answered request and starts a
                // new one, so Update prompts again.
                try
                {
                    GetDeviceRequest = false;
                    getdevice(curindex);
                }
                catch { }
            }
        }
        #endregion
        #region void findstoragedevice(IAsyncResult result)
        void findstoragedevice(IAsyncResult result)
        {
            // Runs when the selector closes, and a null device means none was picked.
            StorageDevice device = StorageDevice.EndShowSelector(result);

            MainDevice = device;
            SelectingDevice = false;
            if (MainDevice == null)
            {
                GotDevice = 1;
                // A cancelled request is over, so getdevice can ask again.
                GetDeviceRequest = false;
            }
            else
                GotDevice = 2;

        }
        #endregion
        #region public void getdevice(PlayerIndex curindex)
        public void getdevice(PlayerIndex curindex)
        {
            // A request already pending is left alone, so calling again doesn't reset its wait.
            if (!GetDeviceRequest)
            {
                GetDeviceRequest = true;
                MainDevice = null;
                GotDevice = 0;
                firsttry = false;
            }
        }
        #endregion
    }
}
