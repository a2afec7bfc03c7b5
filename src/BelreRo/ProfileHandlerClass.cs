using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;

namespace BelreRo
{
    /// <summary>
    /// Tracks sign-in for one controller index and raises SignedIn and SignedOut on changes; it
    /// also times rumble for that controller.
    /// </summary>
    public class ProfileHandlerClass
    {
        #region ProfileVariables
        public FriendCollection Gamer_Frends;
        public bool HaveControler;
        /// <summary>
        /// Gamer index of this profile
        /// </summary>
        public PlayerIndex Controler;
        private bool SignInRequest;
        #endregion

        #region ProfileCallBack
        public delegate void SignOut();
        public delegate void SignIn();
        /// <summary>
        /// Use this to register a handler to the Player Signout event
        /// </summary>
        public SignOut SignedOut;
        /// <summary>
        /// Use this to register a handler to the Player SignIn event
        /// </summary>
        public SignIn SignedIn;
        #endregion

        #region Private ProfileVariables
        private Game parent;
        private bool havesignedin;
        #endregion

        #region Rumble Settings
        private float Rumble_Large_Amount;
        private float Rumble_Small_Amount;
        /// <summary>
        /// 1f = 100% | 0.5f = 50%
        /// </summary>
        public float RumbleStrenth = 1f;
        private bool Rubmle_Large_Overidable = false;
        private bool Rubmle_Small_Overidable = false;
        private float Rumble_Large_Time;
        private float Rumble_Small_Time;
        #endregion

        /// <summary>
        /// Controler defaults to PlayerIndex.One until set.
        /// </summary>
        public ProfileHandlerClass(Game theparent)
        {
            parent = theparent;
        }
        #region Rumble
        /// <summary>
        /// Sets the rumble strenth of larger rumble (left)
        /// </summary>
        /// <param name="amount">1.0f - 0.0f</param>
        /// <param name="time">Time in miliseconds</param>
        public void SetLRumble(float amount, float time)
        {
            // While a non-overridable effect runs, new requests are ignored until its time runs
            // out and CheckRumbe sets the flag back.
            if (Rubmle_Large_Overidable == true)
            {
                //Set Sruff
                Rumble_Large_Amount = amount * RumbleStrenth;
                // Counted down in milliseconds by CheckRumbe; a time of 0 is cleared on the next
                // update because it then goes negative.
                Rumble_Large_Time = time;

                // SetVibration takes the left (large) motor first and the right (small) one second.
                GamePad.SetVibration(Controler, Rumble_Large_Amount, Rumble_Small_Amount);
                Rubmle_Large_Overidable = true;
            }
        }
        /// <summary>
        /// Sets the rumble strenth of larger rumble (left)
        /// </summary>
        /// <param name="amount">1.0f - 0.0f</param>
        /// <param name="time">Time in miliseconds</param>
        /// <param name="Overridabe">false means the rumble can be overridden by other rumble effects.</param>
        public void SetLRumble(float amount, float time, bool Overridabe)
        {
            if (Rubmle_Large_Overidable == true)
            {
                //Set Sruff
                Rumble_Large_Amount = amount * RumbleStrenth;
                Rumble_Large_Time = time;

                GamePad.SetVibration(Controler, Rumble_Large_Amount, Rumble_Small_Amount);
                // Passing false blocks further large rumble requests until this one expires.
                Rubmle_Large_Overidable = Overridabe;
            }
        }
        /// <summary>
        /// Does not reset the overridable flags, so a locked motor stays locked until its time
        /// expires.
        /// </summary>
        public void ClearRumble()
        {
            //Clear Sruff
            GamePad.SetVibration(Controler, 0, 0);
            Rumble_Large_Time = 0;
            Rumble_Large_Amount = 0;

            Rumble_Small_Time = 0;
            Rumble_Small_Amount = 0;
        }
        /// <summary>
        /// Sets the rumble strenth of small rumble (right)
        /// </summary>
        /// <param name="amount">1.0f - 0.0f</param>
        /// <param name="time">Time in miliseconds</param>
        public void SetSRumble(float amount, float time)
        {
            if (Rubmle_Small_Overidable == true)
            {
                Rumble_Small_Amount = amount*RumbleStrenth;
                Rumble_Small_Time = time;
                GamePad.SetVibration(Controler, Rumble_Large_Amount, Rumble_Small_Amount);
                Rubmle_Small_Overidable = true;
            }
                    
        }
        /// <summary>
        /// Sets the rumble strenth of small rumble (right)
        /// </summary>
        /// <param name="amount">1.0f - 0.0f</param>
        /// <param name="time">Time in miliseconds</param>
        /// <param name="Overridabe">false means the rumble can be overridden by other rumble effects.</param>
        public void SetSRumble(float amount, float time, bool Overridabe)
        {
            if (Rubmle_Small_Overidable == true)
            {
                Rumble_Small_Amount = amount * RumbleStrenth;
                Rumble_Small_Time = time;
                GamePad.SetVibration(Controler, Rumble_Large_Amount, Rumble_Small_Amount);
                Rubmle_Small_Overidable = Overridabe;
            }
            
        }
        #endregion
        #region Profile Haniling Code
        /// <summary>
        /// Read bool to test if they player is signedin
        /// </summary>
        public bool IsSigedIn
        {
            get
            {
                // SignedInGamers is indexed by PlayerIndex and gives null when that controller has
                // no profile.
                if (Gamer.SignedInGamers.Count > 0)
                {
                    if (Gamer.SignedInGamers[Controler] == null || Gamer.SignedInGamers[Controler].Gamertag == null)
                    {
                        return false;
                    }
                    return true;
                }
                return false;
            }
        }
        public void SignPlayerIn()
        {
            // Only queues the request; the Guide is shown from Update when it is not already
            // visible.
            if (Gamer.SignedInGamers.Count == 0 || Gamer.SignedInGamers[Controler] == null)
            {
                SignInRequest = true;
            }
        }
        /// <summary>
        /// Update Profile handler Call in Component 
        /// </summary>
        /// <param name="time">Update Gametime</param>
        public void Update(ref GameTime time)
        {
            // Skips the first second of game time, before which Gamer Services calls are not
            // attempted.
            if (time.TotalGameTime.TotalMilliseconds > 1000)
            {
                CheckRumbe(ref time);                
                if (!Guide.IsVisible)
                {
                    if (!IsSigedIn)
                    {
                        // SignedOut and SignedIn are invoked without a null check, so handlers
                        // must be set before the first second of play.
                        if (havesignedin == true)
                        {
                            SignedOut();
                            SignInRequest = false;
                            havesignedin = false;
                            TrySignedIn = false;
                        }
                        // A sign-in attempt that came back with nobody signed in drops the request
                        // rather than showing the Guide again.
                        if (TrySignedIn)
                        {
                            TrySignedIn = false;
                            SignInRequest = false;
                            TrySignedIn = false;
                        }
                        if (SignInRequest == true)
                        {
                            try
                            {
                                // ShowSignIn throws if the Guide cannot open; the request then
                                // stays set and is tried again next update.
                                Guide.ShowSignIn(1, false);
                                SignInRequest = false;
                                TrySignedIn = true;
                            }
                            catch
                            {

                            }
                        }
                    }
                    // Only a sign-in that this class asked for raises SignedIn here.
                    if (havesignedin == false && SignInRequest == true && IsSigedIn == true)
                    {
                        havesignedin = true;
                        SignedIn();
                        SignInRequest = false;
                        TrySignedIn = false;
                        try
                        {
                            // Friends can fail to load; null then means no list is available.
                            Gamer_Frends = Gamer.SignedInGamers[Controler].GetFriends();
                        }
                        catch
                        {
                            Gamer_Frends = null;
                        }
                    }
                }
                else
                {
                    if (IsSigedIn == false && havesignedin == true)
                    {
                        SignedOut();
                        SignInRequest = false;
                        havesignedin = false;
                        TrySignedIn = false;
                    }
                    if (havesignedin == false && IsSigedIn == true)
                    {
                        havesignedin = true;
                        try
                        {
                            Gamer_Frends = Gamer.SignedInGamers[Controler].GetFriends();
                        }
                        catch
                        {
                            Gamer_Frends = null;
                        }
                        SignInRequest = false;
                    }
                }
            }
        }
        private bool TrySignedIn = false;
        #endregion
        /// <summary>
        /// Handles Rumble Effects Please don't call
        /// </summary>
        /// <param name="time">Gametime</param>
        public void CheckRumbe(ref GameTime time)
        {
            //Gamepad disconnected
            if (!GamePad.GetState(Controler).IsConnected)
            {
                Rumble_Large_Time = 0;
                Rumble_Large_Amount = 0;
                Rumble_Small_Amount = 0;
                Rumble_Small_Time = 0;

                Rubmle_Large_Overidable = true;
                Rubmle_Small_Overidable = true;
            }

            // Times keep falling every frame, so once expired the motors are sent zero again each
            // frame.
            Rumble_Small_Time -= (float)time.ElapsedGameTime.TotalMilliseconds;
            Rumble_Large_Time -= (float)time.ElapsedGameTime.TotalMilliseconds;

            if (Rumble_Large_Time < 0)
            {
                Rumble_Large_Amount = 0;
                GamePad.SetVibration(Controler, Rumble_Large_Amount, Rumble_Small_Amount);

                Rubmle_Large_Overidable = true;
            }

            if (Rumble_Small_Time < 0)
            {
                Rumble_Small_Amount = 0;
                GamePad.SetVibration(Controler, Rumble_Large_Amount, Rumble_Small_Amount);

                Rubmle_Small_Overidable = true;
            }
        }
    }    
}
