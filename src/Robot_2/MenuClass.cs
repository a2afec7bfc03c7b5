/*
 * Runs the title menu: a splash prompt, then four lava buttons that open a stage picker, an
 * options panel or a leaderboard, or start an exit fade. Update runs each frame with elapsed
 * milliseconds. It reads the pad and keyboard into the shared parent and detects presses by
 * comparing them with the parent's last-frame state, which it refreshes at the end. Opening a
 * panel sets IncressOffset, which slides ScreenOffset upward. Draw applies that offset through
 * MenuMatrix, so panels laid out below the buttons scroll into view while their alpha fades in.
 * Update must run before the first Draw, because until then MenuMatrix holds the default Matrix
 * value.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using BelreRo;

namespace Robot_2
{
    public class MenuClass
    {
        /// <summary>
        /// Updated every frame but never read.
        /// </summary>
        private int Last_Opt = 0;//last option selected
        /// <summary>
        /// Index of the highlighted main button, kept in 0..3 by the left/right handling and used
        /// directly as an index into Buttons; Update treats 0 as the stage picker, 1 as options, 2
        /// as the leaderboard and 3 as exit.
        /// </summary>
        public int Opt_Selected = 0;
      
        //privates for drawing the menu etc
        SpriteFont Font;
        SpriteFont LargeFont;
        Texture2D Logo;
        Texture2D PressAToPlay;
        /// <summary>
        /// Highlighted row of the options panel, kept in 1..4 by the up/down checks: 1 music
        /// volume, 2 sound effect volume, 3 force feedback toggle, 4 credits.
        /// </summary>
        byte Option_Selected = 1;
        /// <summary>
        /// Shared game object; the menu both reads and writes its Pad, Kb, LastPad and LastKb
        /// fields, so press detection elsewhere sees whatever this class leaves there at the end of
        /// Update.
        /// </summary>
        Game1 Parent;
        //animation stuffz
        AnimationEngine TextAnimations;

        //Sounds
        public SoundEffect MenuMove;
        public SoundEffect MenuSelect;
        /// <summary>
        /// Four buttons at y 650 whose index matches Opt_Selected; the selected one is raised with
        /// MoveUp and the others lowered with MoveDown, so exactly one should be up at a time.
        /// </summary>
        public GuiLavaButton[] Buttons = new GuiLavaButton[4];

        //Old Lava anamation stuffs
        public BelreRo.TextureAnimation LavaSprite;
        public BelreRo.TextureAnimation LavaSprite2;
        /// <summary>
        /// Pure vertical translation rebuilt from ScreenOffset every Update; both sprite batches
        /// and the bubble effect in Draw use it, so everything in the menu scrolls together.
        /// </summary>
        Matrix MenuMatrix;
        /// <summary>
        /// Vertical scroll of the whole menu: 0 with the buttons showing, about -352 with a panel
        /// raised; the volume controls only react once it is below -320.
        /// </summary>
        float ScreenOffset = 0;
        /// <summary>
        /// True while a panel (stage picker, options or leaderboard) is raised; while it is true,
        /// left/right no longer change the main button and Back no longer returns to the splash
        /// screen.
        /// </summary>
        bool IncressOffset = false;
        /// <summary>
        /// Set when Exit is chosen; it suspends all menu input until LockOutTimer passes 1000.
        /// </summary>
        public bool LockedOut = false;
        public float LockOutTimer = 0;
        /// <summary>
        /// Tells the end-of-lock-out code to act on Opt_Selected; only value 3 (exit) has an
        /// action.
        /// </summary>
        public bool OptionSelected = false;
        /// <summary>
        /// While true, Update only waits for a start press and Draw shows the pulsing prompt
        /// instead of the buttons and panels.
        /// </summary>
        public bool SplashScreen = true;

        //Stage select
        float ScoresFade = 0;
        bool SelectedOptions = false;
        bool SelectedHighScores = false;
        /// <summary>
        /// True while the stage picker is open; Enter/A then tries to load CurrentStageSelected
        /// instead of acting on the main buttons.
        /// </summary>
        public bool showingStageSelect = false;
        /// <summary>
        /// Alpha for the stage picker text, moved toward 1 or 0 by dt/1000 each frame and clamped,
        /// so a full fade takes 1000 ms.
        /// </summary>
        float StageSelectFade = 0;
        /// <summary>
        /// Stage cursor kept in 1..4 by the up/down handling, reset to 1 whenever Play is pressed.
        /// </summary>
        byte CurrentStageSelected = 1;
        /// <summary>
        /// Highest stage the player may start from; stages 1..N are allowed; reset to 1 when the
        /// splash screen is left.
        /// </summary>
        public byte NumberOfStagesAvaiblile = 1;
        
        //buying
        public byte ErrorBuyingGame = 0;//0 means no error, and infinete things arnt supported, woohoo
        /// <summary>
        /// Refreshed from Guide.IsTrialMode whenever TimeSincecheckIfTrial runs out; while true
        /// only stage 1 can be loaded.
        /// </summary>
        public bool IsTrailMode = true;//theoretically this is always true and so is only chanaged at the very beginning of the game, but in this currnet version its just updated 2 times a second...
        /// <summary>
        /// Countdown in milliseconds to the next trial-mode check; the first check happens once 500
        /// ms have elapsed in Update.
        /// </summary>
        public float TimeSincecheckIfTrial = 500f;

        //leaderboards
        int FirstScore;
        /// <summary>
        /// Index of the first leaderboard entry drawn; scrolling keeps it at least 0 and stops it
        /// once five entries remain from it onward.
        /// </summary>
        int ScoreOffset = 0;

        /// <summary>
        /// Phase of the splash prompt's pulse, kept roughly in -1..1; its absolute value is the
        /// prompt's alpha.
        /// </summary>
        float Fade = 0;
        /// <summary>
        /// Alpha of the options rows, raised while the Options button is highlighted and credits
        /// are hidden, clamped to 0..1.
        /// </summary>
        float OptionsFade = 0;

        /// <summary>
        /// True while the credits page replaces the options rows; set from the Credits row, cleared
        /// by Back.
        /// </summary>
        bool ShowCredits = false;
        /// <summary>
        /// Alpha of the credits text, cross-faded against OptionsFade and clamped to 0..1.
        /// </summary>
        float CreditFade = 0;

        /// <summary>
        /// Loads every font, texture and sound through Parent.Content, so the parent's content
        /// manager must be ready first. It builds the four buttons with Play already raised to
        /// match Opt_Selected = 0, and two lava animations from the same sheet; the first is set to
        /// AnimationOrder.Reverse, so the two rows do not play in step.
        /// </summary>
        public MenuClass(Game1 theparent)
        {
            Parent = theparent;
            TextAnimations = new AnimationEngine();
            Font = Parent.Content.Load<SpriteFont>("fonts\\medgobbledegook");
            LargeFont = Parent.Content.Load<SpriteFont>("fonts\\largegobbledegook");
            Logo = Parent.Content.Load<Texture2D>("imgs\\gui\\logo");
            PressAToPlay = theparent.Content.Load<Texture2D>("imgs\\gui\\pressatoplay");
            MenuMove = Parent.Content.Load<SoundEffect>("audio\\effects\\optionmove");
            MenuSelect = Parent.Content.Load<SoundEffect>("audio\\effects\\optionselect");

            Buttons[0] = new GuiLavaButton(new Microsoft.Xna.Framework.Vector2(150, 650), 0, Parent.Content.Load<Texture2D>("imgs\\gui\\menu\\play"), Parent.Content.Load<Texture2D>("imgs\\gui\\menu\\play & exit overlay"));
            Buttons[1] = new GuiLavaButton(new Microsoft.Xna.Framework.Vector2(420, 650), 0, Parent.Content.Load<Texture2D>("imgs\\gui\\menu\\options"), Parent.Content.Load<Texture2D>("imgs\\gui\\menu\\practice & options overlay"));
            Buttons[2] = new GuiLavaButton(new Microsoft.Xna.Framework.Vector2(800, 650), 0, Parent.Content.Load<Texture2D>("imgs\\gui\\menu\\scoreboard"), Parent.Content.Load<Texture2D>("imgs\\gui\\menu\\score overlay"));
            Buttons[3] = new GuiLavaButton(new Microsoft.Xna.Framework.Vector2(1140, 650), 0, Parent.Content.Load<Texture2D>("imgs\\gui\\menu\\exit"), Parent.Content.Load<Texture2D>("imgs\\gui\\menu\\play & exit overlay"));

            Buttons[0].MoveUp();

            LavaSprite = new BelreRo.TextureAnimation(theparent.Content.Load<Texture2D>("imgs\\background\\lava spritesheet"), 6, 100);
            LavaSprite.SetRenderProcedure(AnimationOrder.Reverse, true);
            LavaSprite.Looped = true;

            LavaSprite2 = new BelreRo.TextureAnimation(theparent.Content.Load<Texture2D>("imgs\\background\\lava spritesheet"), 6, 100);
            LavaSprite2.Looped = true;
        }

        /// <summary>
        /// Advances the menu by dt milliseconds. Input is read at the top and copied into the
        /// parent's last-frame fields at the bottom, so every edge test in between compares against
        /// the previous frame. The early return after closing credits skips that copy.
        /// </summary>
        public void Update(float dt)
        {

            // Re-reads Guide.IsTrialMode only when the countdown goes below zero. At 16 ms frames,
            // for example, 500 - 16 × 32 = -12, so the check runs on every 32nd frame.
            TimeSincecheckIfTrial -= dt;
            if (TimeSincecheckIfTrial < 0f)
            {
                TimeSincecheckIfTrial = 500f;
                IsTrailMode = Guide.IsTrialMode;
            }
            // Only the controller bound to PlayerOne is read here; on the splash screen all four
            // pads are polled separately.
            Parent.Pad = GamePad.GetState(Parent.PlayerOne.Controler);
            Parent.Kb = Keyboard.GetState();

            // Raising steps by 4 while above -350, so from 0 the offset settles at -352 after 88
            // frames. Lowering steps by 5 while below zero, so from -352 it goes -2 and then 3,
            // stopping at 3 after 71 frames.
            if (IncressOffset == true)
            {
                if (ScreenOffset > -350)
                {
                    ScreenOffset -= 4;
                }
            }
            else
            {
                if (ScreenOffset < 0)
                {
                    ScreenOffset += 5;
                }
            }
            // A negative Y translation moves the menu upward; at -352 an options row drawn at y
            // 690 appears at 338 on screen.
            MenuMatrix = Matrix.CreateTranslation(0, ScreenOffset, 0);
            //update the fires
            LavaSprite.Update(dt);
            LavaSprite2.Update(dt);
            //Update Effects
            Parent.BublbesEffect.Trigger(new Microsoft.Xna.Framework.Vector2(640, 1000));
            //update Menu Buttons
            for (int a = 0; a < Buttons.Length; a++)
            {
                Buttons[a].Update(dt);
            }
            //Activate editor Mode
            if (Parent.Kb.IsKeyDown(Keys.L) == true)
            {
                Parent.Editor_Mode = true;
                Parent.IsMouseVisible = true;
            }

            
           
            

            
            

            // On the splash screen the leaderboard may not save or load, and LoadSoon is held
            // false every frame until a player starts.
            if (SplashScreen == true)
            {
                Parent.LeaderBoard.AllowSavingLoading = false;
                Parent.LoadSoon = false;
                // Polls all four pads in order; because the keyboard Enter test does not depend on
                // i, Enter matches on the first pass and binds PlayerIndex.One.
                for (PlayerIndex i = PlayerIndex.One; i <= PlayerIndex.Four; i++)
                {
                    if (GamePad.GetState(i).Buttons.A == ButtonState.Pressed || Keyboard.GetState().IsKeyDown(Keys.Enter) == true)
                    {
                        // The pad that pressed A becomes PlayerOne's controller, and Update reads
                        // only that pad from now on.
                        Parent.Pad = GamePad.GetState(i);
                        Parent.PlayerOne.Controler = i;
                        Opt_Selected = 0;
                        NumberOfStagesAvaiblile = 1;
                        
                        SplashScreen = false;
                        LockedOut = false;
                        LockOutTimer = 0;
                        // Positive infinity compares greater than any finite value, so any real
                        // time recorded later counts as a new best.
                        Parent.PersonalBest = float.PositiveInfinity;
                        Parent.Attempts = 0;
                        // The storage handler is cleared and then asked for a device for the new
                        // controller; LoadSoon and the forced sign-in then let the parent load
                        // that player's save.
                        Parent.StorageDeviceHandler.Clear();
                        Parent.StorageDeviceHandler.getdevice(Parent.PlayerOne.Controler);
                        Parent.LoadSoon = true;
                        Parent.PlayerOne.SignPlayerIn();//manualy force a player signin to load their save
                        Parent.LeaderBoard.Levels["lvl1"].AllowMoreThanOneScorePerUser = false;
                        MenuSelect.Play();
                        
                        
                        // All buttons are lowered and Play raised again, so the raised button
                        // matches Opt_Selected = 0 whatever was highlighted before the player
                        // returned to the splash screen.
                        for (int a = 0; a < Buttons.Length; a++)
                        {
                            Buttons[a].MoveDown();
                        }
                        Buttons[0].MoveUp();

                        // Stores this pad's state as last frame's state, so the same A press is
                        // not seen again as a new press on the main menu; break stops other pads
                        // from also claiming PlayerOne.
                        Parent.LastPad = GamePad.GetState(i);
                        break;
                    }
                }
            }
            else
            {
                // The lock-out timer only counts up; input handling below is skipped entirely
                // while LockedOut is true.
                if (LockedOut == true)
                {
                    LockOutTimer += dt;
                }
                if (LockedOut == false)
                {
                    // Back/B returns to the splash screen only when no panel is raised. This runs
                    // before the panel-closing check further down, so a press that lowers a panel
                    // still sees IncressOffset true here and cannot also leave the menu in the
                    // same frame.
                    if ((Parent.Kb.IsKeyDown(Keys.Back) && Parent.LastKb.IsKeyUp(Keys.Back)) ||
                            Parent.Pad.Buttons.B == ButtonState.Pressed & Parent.LastPad.Buttons.B == ButtonState.Released)
                    {

                        if (IncressOffset == false)
                        {
                            SplashScreen = true;
                        }
                    }
                    // The options cross-fade runs whenever the Options button is highlighted,
                    // whether or not the panel has been raised yet.
                    if (Opt_Selected == 1)
                    {
                        // While credits are hidden the options rows fade in and the credits fade
                        // out; while credits are shown it is the reverse, so the two pages
                        // cross-fade over 1000 ms.
                        if (ShowCredits == false)
                        {
                            OptionsFade += dt / 1000;
                            CreditFade -= dt / 1000;
                        }
                        else
                        {
                            OptionsFade -= dt / 1000;
                            CreditFade += dt / 1000;
                        }
                        // Back while credits are showing closes only the credits page. The return
                        // skips everything after it this frame, including the copy of this frame's
                        // input into LastKb and LastPad.
                        if ((Parent.Kb.IsKeyDown(Keys.Back) && Parent.LastKb.IsKeyUp(Keys.Back)) ||
                            Parent.Pad.Buttons.B == ButtonState.Pressed & Parent.LastPad.Buttons.B == ButtonState.Released)
                        {

                            if (ShowCredits == true)
                            {
                                ShowCredits = false;
                                return;
                            }
                        }
                        // A press counts on the rising edge of the Up key or D-pad, or when the
                        // left stick crosses 0.2 upward. & binds tighter than ||, so each pair is
                        // a now-pressed and last-released test.
                        if (Parent.Kb.IsKeyDown(Keys.Up) & Parent.LastKb.IsKeyUp(Keys.Up) || Parent.Pad.DPad.Up == ButtonState.Pressed & Parent.LastPad.DPad.Up == ButtonState.Released || Parent.Pad.ThumbSticks.Left.Y > 0.2f && Parent.LastPad.ThumbSticks.Left.Y < 0.2f)
                        {
                            if (Option_Selected > 1)
                            {
                                Option_Selected--;
                                MenuMove.Play();
                            }


                        }
                        if (Parent.Kb.IsKeyDown(Keys.Down) & Parent.LastKb.IsKeyUp(Keys.Down) || Parent.Pad.DPad.Down == ButtonState.Pressed & Parent.LastPad.DPad.Down == ButtonState.Released || Parent.Pad.ThumbSticks.Left.Y < -0.2f && Parent.LastPad.ThumbSticks.Left.Y > -0.2f)
                        {
                            // Stops at row 4 (Credits), just as the Up branch stops at row 1.
                            if (Option_Selected < 4)
                            {
                                MenuMove.Play();
                                Option_Selected++;
                            }
                        }
                        // Left lowers the highlighted volume. The ScreenOffset below -320 test
                        // means volume only changes once the panel has slid most of the way up;
                        // from 0, that takes at least 81 frames of 4-unit steps.
                        if (Parent.Pad.ThumbSticks.Left.X < -0.3f & Parent.LastPad.ThumbSticks.Left.X > -0.3f || Parent.Pad.DPad.Left == ButtonState.Pressed & Parent.LastPad.DPad.Left == ButtonState.Released || Parent.Kb.IsKeyDown(Keys.Left) & Parent.LastKb.IsKeyUp(Keys.Left))
                        {
                            if (Option_Selected == 1 && ScreenOffset < -320)
                            {
                                if (Parent.GameMusic.Current_Volume > 0f)
                                {
                                    Parent.GameMusic.ChangeVolume(Parent.GameMusic.Current_Volume - 0.1f);
                                }
                            }
                            if (Option_Selected == 2 && ScreenOffset < -320)
                            {
                                // Sound effect volume steps down by 0.1 and snaps to 0 at the
                                // bottom; for example 0.05 is not above 0.1, so it becomes 0
                                // rather than -0.05.
                                if (SoundEffect.MasterVolume > 0)
                                {
                                    if (SoundEffect.MasterVolume > 0.1f)
                                    {
                                        SoundEffect.MasterVolume -= 0.1f;
                                    }
                                    else
                                    {
                                        SoundEffect.MasterVolume = 0;
                                    }
                                }
                                if (SoundEffect.MasterVolume < 0)
                                {
                                    SoundEffect.MasterVolume = 0;
                                }
                            }
                        }
                        if (Parent.Pad.ThumbSticks.Left.X > 0.3f & Parent.LastPad.ThumbSticks.Left.X < 0.3f || Parent.Pad.DPad.Right == ButtonState.Pressed & Parent.LastPad.DPad.Right == ButtonState.Released || Parent.Kb.IsKeyDown(Keys.Right) & Parent.LastKb.IsKeyUp(Keys.Right))
                        {
                            if (Option_Selected == 1 && ScreenOffset < -320)
                            {
                                if (Parent.GameMusic.Current_Volume < 1f)
                                {
                                    Parent.GameMusic.ChangeVolume(Parent.GameMusic.Current_Volume + 0.1f);
                                }
                            }
                            // Mirror of the decrease: 0.95 is not below 0.9, so it becomes exactly
                            // 1. The extra check keeps MasterVolume from ever being left above 1.
                            if (Option_Selected == 2 && ScreenOffset < -320)
                            {
                                if (SoundEffect.MasterVolume < 1)
                                {
                                    if (SoundEffect.MasterVolume < 0.9f)
                                    {
                                        SoundEffect.MasterVolume += 0.1f;
                                    }
                                    else
                                    {
                                        SoundEffect.MasterVolume = 1;
                                    }
                                }
                                if (SoundEffect.MasterVolume > 1)
                                {
                                    SoundEffect.MasterVolume = 1;
                                }
                            }
                        }
                    }
                    else
                    {
                        // With any other button highlighted, both option pages fade out.
                        OptionsFade -= dt / 1000;
                        CreditFade -= dt / 1000;
                    }
                    // The fades are multiplied into colours in Draw, so they are clamped to 0..1
                    // after every change.
                    if (OptionsFade > 1f)
                    { OptionsFade = 1f; }
                    if (OptionsFade < 0f)
                    { OptionsFade = 0f; }
                    if (CreditFade > 1f)
                    { CreditFade = 1f; }
                    if (CreditFade < 0f)
                    { CreditFade = 0f; }
                    // The leaderboard fades in only when the scoreboard button is highlighted and
                    // its panel is raised; otherwise it fades out.
                    if (Opt_Selected == 2 && IncressOffset == true)
                    {
                        ScoresFade += dt / 1000;
                    }
                    else
                    {
                        ScoresFade -= dt / 1000;
                    }
                    if (ScoresFade > 1)
                    {
                        ScoresFade = 1;
                    }
                    if (ScoresFade < 0)
                    {
                        ScoresFade = 0;
                    }

                    // Right moves the highlight to the next button only while no panel is raised.
                    // The old button is lowered before the index changes and the new one raised
                    // after, keeping one raised button; the limit of 3 keeps the index inside
                    // Buttons.
                    if (Parent.Kb.IsKeyDown(Keys.Right) & Parent.LastKb.IsKeyUp(Keys.Right) ||
                        Parent.Pad.ThumbSticks.Left.X > 0.2f && Parent.LastPad.ThumbSticks.Left.X < 0.2f ||
                        Parent.Pad.DPad.Right == ButtonState.Pressed & Parent.LastPad.DPad.Right == ButtonState.Released)
                    {
                        if (IncressOffset == false)
                        {
                            if (Opt_Selected < 3)
                            {
                                Buttons[Opt_Selected].MoveDown();//the selected option when the select button is actually moved to
                                Opt_Selected++;
                                Buttons[Opt_Selected].MoveUp();
                                MenuMove.Play();
                            }
                        }
                    }

                    // Mirror of the Right handling; the limit of 0 keeps Opt_Selected from going
                    // below the first button.
                    if (Parent.Kb.IsKeyDown(Keys.Left) & Parent.LastKb.IsKeyUp(Keys.Left) ||
                        Parent.Pad.ThumbSticks.Left.X < -0.2f && Parent.LastPad.ThumbSticks.Left.X > -0.2f ||
                        Parent.Pad.DPad.Left == ButtonState.Pressed & Parent.LastPad.DPad.Left == ButtonState.Released)
                    {
                        if (IncressOffset == false)
                        {
                            if (Opt_Selected > 0)
                            {
                                Buttons[Opt_Selected].MoveDown();//the selected option when the select button is actually moved to
                                Opt_Selected--;
                                Buttons[Opt_Selected].MoveUp();
                                MenuMove.Play();
                            }
                        }
                    }
                    // Back with a panel raised starts the slide down and closes the stage picker.
                    // Copying the current state into the last-frame fields makes every later edge
                    // test in this frame see no new press, so the same input cannot also trigger
                    // Enter/A handling below.
                    if ((Parent.Kb.IsKeyDown(Keys.Back) && Parent.LastKb.IsKeyUp(Keys.Back)) ||
                        Parent.Pad.Buttons.B == ButtonState.Pressed & Parent.LastPad.Buttons.B == ButtonState.Released)
                    {
                        if (IncressOffset == true)
                        {
                            IncressOffset = false;
                            showingStageSelect = false;
                            Parent.LastKb = Parent.Kb;
                            Parent.LastPad = Parent.Pad;
                        }
                    }
                    // Fades the picker in while it is open and out afterwards, clamped to 0..1.
                    if (showingStageSelect == true)
                    {
                        StageSelectFade += (dt / 1000);
                        if (StageSelectFade > 1)
                        {
                            StageSelectFade = 1;
                        }
                    }
                    else
                    {
                        StageSelectFade -= (dt / 1000);
                        if (StageSelectFade < 0)
                        {
                            StageSelectFade = 0;
                        }
                    }
                    // & and | bind tighter than &&, so this reads (Enter newly down, or pad A
                    // down) and pad A was up last frame. An Enter press is therefore ignored if
                    // pad A was held on the previous frame.
                    if ((Parent.Kb.IsKeyDown(Keys.Enter) & Parent.LastKb.IsKeyUp(Keys.Enter) | Parent.Pad.Buttons.A == ButtonState.Pressed) && Parent.LastPad.Buttons.A == ButtonState.Released)
                    {
                        if (showingStageSelect == true)
                        {
                            // While a purchase error is shown, the press only dismisses it
                            // (ErrorBuyingGame back to 0); no stage loads on that press.
                            if (ErrorBuyingGame == 0)
                            {
                                // A stage loads only if it is unlocked and the game is full or the
                                // stage is 1. For example, in trial with 3 stages unlocked, stage
                                // 1 loads and stage 2 does nothing; in the full game with 2
                                // unlocked, stage 3 does nothing.
                                if (NumberOfStagesAvaiblile >= CurrentStageSelected && ((IsTrailMode == true && CurrentStageSelected == 1) || IsTrailMode == false))
                                {
                                    Parent.GameLoad(CurrentStageSelected);
                                    showingStageSelect = false;
                                    IncressOffset = false;
                                    // The offset is zeroed at once rather than slid back, so the
                                    // menu is already in its resting position when it is shown
                                    // again.
                                    ScreenOffset = 0;
                                }
                            }
                            else
                            {
                                ErrorBuyingGame = 0;
                            }
                        }
                        else
                        {
                            if ((Parent.Kb.IsKeyDown(Keys.Enter) & Parent.LastKb.IsKeyUp(Keys.Enter) | Parent.Pad.Buttons.A == ButtonState.Pressed) && Parent.LastPad.Buttons.A == ButtonState.Released)
                            {
                                // Play opens the picker with the cursor on stage 1, whatever it
                                // was moved to before.
                                if (Opt_Selected == 0)
                                {
                                    showingStageSelect = true;
                                    IncressOffset = true;
                                    CurrentStageSelected = 1;
                                }
                                // Exit locks input, starts a fade to black and plays the select
                                // sound; the exit itself happens in the lock-out code once
                                // LockOutTimer passes 1000.
                                if ((Opt_Selected == 3))
                                {
                                    OptionSelected = true;
                                    LockedOut = true;
                                    LockOutTimer = 0;
                                    Parent.GameTransistions.FadeTo(Color.Black, 1000);
                                    MenuSelect.Play();
                                    IncressOffset = false;
                                }
                                else
                                {
                                    // Every button other than Exit raises the panel; for the
                                    // scoreboard (2) this is the only action taken.
                                    IncressOffset = true;
                                }
                                // While the panel has not yet slid past -300, as on the press that
                                // opens it from the lowered menu, the row resets to Music. The
                                // rumble and credits actions below then cannot fire on that press;
                                // once the panel is up, A acts on the current row.
                                if (Opt_Selected == 1)
                                {

                                    if (ScreenOffset > -300)
                                    {
                                            Option_Selected = 1;
                                    }
                                    
                                    // Flips rumble between exactly 1 and 0; any other starting
                                    // value becomes 1.
                                    if (Option_Selected == 3)
                                    {
                                        if (Parent.PlayerOne.RumbleStrenth == 1)
                                        {
                                            Parent.PlayerOne.RumbleStrenth = 0;
                                        }
                                        else
                                        {
                                            Parent.PlayerOne.RumbleStrenth = 1;
                                        }
                                    }

                                    // Opening credits here makes the cross-fade at the top of the
                                    // options handling swap the pages.
                                    if (Option_Selected == 4)
                                    {
                                        ShowCredits = true;
                                    }
                                }
                            }
                        }
                    }
                    // The leaderboard scrolls whenever the scoreboard button is highlighted, and
                    // the right stick scrolls it as well as the left.
                    if (Opt_Selected == 2)
                    {
                        if (Parent.Kb.IsKeyDown(Keys.Down) & Parent.LastKb.IsKeyUp(Keys.Down) ||
                            Parent.Pad.DPad.Down == ButtonState.Pressed & Parent.LastPad.DPad.Down == ButtonState.Released ||
                            Parent.Pad.ThumbSticks.Left.Y < -0.2f && Parent.LastPad.ThumbSticks.Left.Y > -0.2f ||
                            Parent.Pad.ThumbSticks.Right.Y < -0.2f && Parent.LastPad.ThumbSticks.Right.Y > -0.2f
                            ) 
                        {
                            // Scrolling down stops when fewer than six entries remain from
                            // ScoreOffset; with 8 scores the offset stops at 3 (3 + 5 = 8 is not
                            // below 8). Nothing scrolls when there is no "lvl1" entry.
                            if (Parent.LeaderBoard.LevelScores.ContainsKey("lvl1") && ScoreOffset + 5 < Parent.LeaderBoard.LevelScores["lvl1"].Scores.Count)
                            {
                                ScoreOffset++;
                            }
                        }
                        if (Parent.Kb.IsKeyDown(Keys.Up) & Parent.LastKb.IsKeyUp(Keys.Up) ||
                            Parent.Pad.DPad.Up == ButtonState.Pressed & Parent.LastPad.DPad.Up == ButtonState.Released ||
                            Parent.Pad.ThumbSticks.Left.Y > 0.2f && Parent.LastPad.ThumbSticks.Left.Y < 0.2f ||
                            Parent.Pad.ThumbSticks.Right.Y > 0.2f && Parent.LastPad.ThumbSticks.Right.Y < 0.2f
                            )
                        {
                            // Scrolling up is clamped at 0 after the decrement rather than before
                            // it.
                            ScoreOffset--;
                            if (ScoreOffset < 0)
                            {
                                ScoreOffset = 0;
                            }

                        }
                    }


                    // The stage cursor moves whenever Play is highlighted, even before the picker
                    // opens, but pressing Play resets it to 1.
                    if (Opt_Selected == 0)
                    {
                        if (Parent.Kb.IsKeyDown(Keys.Down) & Parent.LastKb.IsKeyUp(Keys.Down) ||
                            Parent.Pad.DPad.Down == ButtonState.Pressed & Parent.LastPad.DPad.Down == ButtonState.Released ||
                            Parent.Pad.ThumbSticks.Left.Y < -0.2f && Parent.LastPad.ThumbSticks.Left.Y > -0.2f
                            )
                        {
                            if (CurrentStageSelected < 4)
                            {
                                CurrentStageSelected++;
                            }
                        }
                        if (Parent.Kb.IsKeyDown(Keys.Up) & Parent.LastKb.IsKeyUp(Keys.Up) ||
                            Parent.Pad.DPad.Up == ButtonState.Pressed & Parent.LastPad.DPad.Up == ButtonState.Released ||
                            Parent.Pad.ThumbSticks.Left.Y > 0.2f && Parent.LastPad.ThumbSticks.Left.Y < 0.2f
                            )
                        {
                            if (CurrentStageSelected > 1)
                            {
                                CurrentStageSelected--;
                            }
                        }
                        // X starts a purchase. The checks run in order: a signed-in gamer for this
                        // controller (error 1), signed in online (error 2), purchase privilege
                        // (error 3). If the marketplace call throws, error 4 is set. Any non-zero
                        // code makes Draw replace the stage picker with the error message.
                        if (Parent.Kb.IsKeyDown(Keys.X) & Parent.LastKb.IsKeyUp(Keys.X) ||
                            Parent.Pad.Buttons.X == ButtonState.Pressed & Parent.LastPad.Buttons.X == ButtonState.Released)
                        {
                            //kick off the marketplace
                            if (Gamer.SignedInGamers.Count > 0 && Gamer.SignedInGamers[Parent.PlayerOne.Controler] != null)
                            {
                                if (Gamer.SignedInGamers[Parent.PlayerOne.Controler].IsSignedInToLive)
                                {
                                    if (Gamer.SignedInGamers[Parent.PlayerOne.Controler].Privileges.AllowPurchaseContent)
                                    {
                                        // When the guide is already open or the game is no longer
                                        // a trial, X does nothing and no error code is set.
                                        if (Guide.IsVisible == false && Guide.IsTrialMode == true)
                                        {
                                            try
                                            {
                                                Guide.ShowMarketplace(Parent.PlayerOne.Controler);
                                            }
                                            catch
                                            {
                                                ErrorBuyingGame = 4;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        ErrorBuyingGame = 3;
                                    }
                                }
                                else
                                {
                                    ErrorBuyingGame = 2;
                                }
                            }
                            else
                            {
                                ErrorBuyingGame = 1;
                            }
                        }
                    }
                }


                // Runs after the input block, so the timer is checked in the same frame it is
                // advanced. After 1000 ms, which matches the 1000 given to FadeTo, the lock lifts
                // and any pending action runs.
                if (LockedOut == true && LockOutTimer > 1000)
                {
                    LockedOut = false;
                    if (OptionSelected == true)
                    {
                        switch (Opt_Selected)
                        {                            
                            // Only Exit has a pending action; for any other Opt_Selected the lock
                            // simply ends and the screen fades back in.
                            case 3:
                                Parent.Exit();
                                break;
                        }
                        OptionSelected = false;
                        Parent.GameTransistions.FadeFrom(Color.Black, 1000);
                    }
                }
                // Text animations advance only while off the splash screen.
                TextAnimations.Update(dt);
                // Record last option selected
                Last_Opt = Opt_Selected;
            }
            // This must stay the last step, because every press test in the next frame compares
            // against these values; the early return after closing credits is the one path that
            // skips it.
            Parent.LastKb = Parent.Kb;
            Parent.LastPad = Parent.Pad;
        }

        /// <summary>
        /// Returns to the splash screen with the menu playlist. ScreenOffset is not zeroed, so a
        /// raised menu slides back down over the next frames; Opt_Selected is left as is and is
        /// reset when the player starts again.
        /// </summary>
        public void Reset()
        {
            Parent.GameMusic.ChangePlayList("menu");
            SplashScreen = true;
            IncressOffset = false;
            ScoreOffset = 0;
            Option_Selected = 1;
        }
        /// <summary>
        /// Draws with MenuMatrix from the last Update. dt only drives the splash prompt's pulse,
        /// which is advanced here rather than in Update. The method returns with its second
        /// SpriteBatch still begun.
        /// </summary>
        public void Draw(ref SpriteBatch sb, float dt)
        {
            sb.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, MenuMatrix);
            // The logo centres on x 640 and its alpha is 1 - ScoresFade, so it fades out as the
            // leaderboard fades in and is invisible when the leaderboard is fully shown.
            sb.Draw(Logo, new Vector2(640 - (Logo.Width / 2), 50), (Color.White) * Math.Abs((1 - ScoresFade)));
            // Ten 128-wide tiles span 1280 pixels; the second row sits 25 pixels lower than the
            // first.
            for (int a = 0; a < 10; a++)
            {
                LavaSprite2.Draw(ref sb, new Vector2(a * 128, 550), Color.White);
            }
            for (int a = 0; a < 10; a++)
            {
                LavaSprite.Draw(ref sb, new Vector2(a * 128, 575), Color.White);
            }

            // Buttons are drawn after two lava rows and before the third row and the lava bed, so
            // the later layers cover their lower edges.
            if (SplashScreen == false)
            {
                for (int a = 0; a < Buttons.Length; a++)
                {
                    Buttons[a].Draw(ref sb);//icon
                }
            }
            // Eleven tiles starting at -64 cover the full width while their joins fall midway
            // between those of the rows above.
            for (int a = 0; a < 11; a++)
            {
                LavaSprite2.Draw(ref sb, new Vector2(-64 + a * 128, 600), Color.White);
            }
            // Solid lava from y 664 down to 1220, behind all panel text drawn later; it stays
            // visible when the menu scrolls up by 352.
            sb.Draw(Parent.Lava.Below, new Rectangle(0, 664, 1280, 556), Color.White);



            // The batch is ended so the bubble effect can render with the same matrix, then
            // reopened so panel text draws over the bubbles.
            sb.End();
            Parent.EffectRender.RenderEffect(Parent.BublbesEffect, ref MenuMatrix);
            sb.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, MenuMatrix);
            //draw values of big font count
            if (SplashScreen == false)
            {
                sb.DrawString(Font, "Rank", new Microsoft.Xna.Framework.Vector2(202, 642), Color.Black * ScoresFade);
                sb.DrawString(Font, "Rank", new Microsoft.Xna.Framework.Vector2(200, 640), Color.White * ScoresFade);
                sb.DrawString(Font, "Name", new Microsoft.Xna.Framework.Vector2(402, 642), Color.Black * ScoresFade);
                sb.DrawString(Font, "Name", new Microsoft.Xna.Framework.Vector2(400, 640), Color.White * ScoresFade);
                sb.DrawString(Font, "Score", new Microsoft.Xna.Framework.Vector2(902, 642), Color.Black * ScoresFade);
                sb.DrawString(Font, "Score", new Microsoft.Xna.Framework.Vector2(900, 640), Color.White * ScoresFade);
                // Each entry is drawn 48 pixels below the last, starting at y 720 for ScoreOffset.
                // Every entry from ScoreOffset to the end is drawn, not only five. The first three
                // ranks get fixed colours, chosen by absolute position rather than by screen row.
                if (Parent.LeaderBoard.LevelScores.ContainsKey("lvl1"))
                {
                    for (int a = ScoreOffset; a < Parent.LeaderBoard.LevelScores["lvl1"].Scores.Count; a++)
                    {
                        Microsoft.Xna.Framework.Color ScoreColor = Color.White;
                        if (a == 0)
                            ScoreColor = Color.Gold;
                        if (a == 1)
                            ScoreColor = Color.Silver;
                        if (a == 2)
                            ScoreColor = new Color(205, 127, 50);
                     

                        // Every label is drawn twice, a black copy 2 pixels right and down as a
                        // shadow and then the coloured copy, both at 0.8 scale and faded by
                        // ScoresFade.
                        sb.DrawString(Font, ((a + 1).ToString()), new Microsoft.Xna.Framework.Vector2(202, 720 + (48 * (a - ScoreOffset))), Color.Black * ScoresFade, 0, Vector2.Zero, 0.8f, SpriteEffects.None, 0);
                        sb.DrawString(Font, ((a + 1).ToString()), new Microsoft.Xna.Framework.Vector2(200, 720 + (48 * (a - ScoreOffset))), ScoreColor * ScoresFade, 0, Vector2.Zero, 0.8f, SpriteEffects.None, 0);
                        sb.DrawString(Font, Parent.LeaderBoard.LevelScores["lvl1"].Scores[a].Name, new Microsoft.Xna.Framework.Vector2(402, 720 + (48 * (a - ScoreOffset))), Color.Black * ScoresFade, 0, Vector2.Zero, 0.8f, SpriteEffects.None, 0);
                        sb.DrawString(Font, Parent.LeaderBoard.LevelScores["lvl1"].Scores[a].Name, new Microsoft.Xna.Framework.Vector2(400, 720 + (48 * (a - ScoreOffset))), ScoreColor * ScoresFade, 0, Vector2.Zero, 0.8f, SpriteEffects.None, 0);
                        sb.DrawString(Font, Parent.LeaderBoard.LevelScores["lvl1"].Scores[a].Score.ToString(), new Microsoft.Xna.Framework.Vector2(902, 720 + (48 * (a - ScoreOffset))), Color.Black * ScoresFade, 0, Vector2.Zero, 0.8f, SpriteEffects.None, 0);
                        sb.DrawString(Font, Parent.LeaderBoard.LevelScores["lvl1"].Scores[a].Score.ToString(), new Microsoft.Xna.Framework.Vector2(900, 720 + (48 * (a - ScoreOffset))), ScoreColor * ScoresFade, 0, Vector2.Zero, 0.8f, SpriteEffects.None, 0);
                    }
                }

                // Option rows keep one pattern: a black shadow always, then white text if the row
                // is selected or gray if not, all scaled by OptionsFade; the selected volume rows
                // also show - and + markers.
                sb.DrawString(Font, "Music", new Microsoft.Xna.Framework.Vector2(253, 693), Color.Black * OptionsFade);
                if (Option_Selected == 1)
                {
                    sb.DrawString(Font, "Music", new Microsoft.Xna.Framework.Vector2(250, 690), Color.White * OptionsFade);
                    sb.DrawString(Font, "-", new Microsoft.Xna.Framework.Vector2((650 - 37), 693), Color.Black * OptionsFade);
                    sb.DrawString(Font, "+", new Microsoft.Xna.Framework.Vector2(1000 - 37, 693), Color.Black * OptionsFade);
                    sb.DrawString(Font, "-", new Microsoft.Xna.Framework.Vector2((650 - 40), 690), Color.White * OptionsFade);
                    sb.DrawString(Font, "+", new Microsoft.Xna.Framework.Vector2(1000 - 40, 690), Color.White * OptionsFade);
                }
                else
                {
                    sb.DrawString(Font, "Music", new Microsoft.Xna.Framework.Vector2(250, 690), Color.Gray * OptionsFade);
                }

                // The bar's screen width is 300 × volume, taken from a source strip 200 × volume
                // wide, so the texture is stretched 1.5 times; at volume 0.5 it draws 150 pixels
                // from a 100 pixel strip. The outline always stays 300 wide.
                sb.Draw(Parent.EnergyBar, new Rectangle(650, 715, (int)(300 * Parent.GameMusic.Current_Volume / 1), 50), new Rectangle(0, 0, (int)(200 * Parent.GameMusic.Current_Volume / 1), 50), Color.White * OptionsFade);
                sb.Draw(Parent.HelthBarOutline, new Rectangle(650, 715, 300, 50), Color.White * OptionsFade);

                sb.DrawString(Font, "Sound Effects", new Microsoft.Xna.Framework.Vector2(253, 753), Color.Black * OptionsFade);
                if (Option_Selected == 2)
                {
                    sb.DrawString(Font, "Sound Effects", new Microsoft.Xna.Framework.Vector2(250, 750), Color.White * OptionsFade);
                    sb.DrawString(Font, "-", new Microsoft.Xna.Framework.Vector2((650 - 37), 753), Color.Black * OptionsFade);
                    sb.DrawString(Font, "+", new Microsoft.Xna.Framework.Vector2(1000 - 37, 753), Color.Black * OptionsFade);
                    sb.DrawString(Font, "-", new Microsoft.Xna.Framework.Vector2((650 - 40), 750), Color.White * OptionsFade);
                    sb.DrawString(Font, "+", new Microsoft.Xna.Framework.Vector2(1000 - 40, 750), Color.White * OptionsFade);
                }
                else
                {
                    sb.DrawString(Font, "Sound Effects", new Microsoft.Xna.Framework.Vector2(250, 750), Color.Gray * OptionsFade);
                }

                // The same bar layout, driven by the global sound effect volume.
                sb.Draw(Parent.EnergyBar, new Rectangle(650, 775, (int)(300 * SoundEffect.MasterVolume / 1), 50), new Rectangle(0, 0, (int)(200 * SoundEffect.MasterVolume / 1), 50), Color.White * OptionsFade);
                sb.Draw(Parent.HelthBarOutline, new Rectangle(650, 775, 300, 50), Color.White * OptionsFade);


                sb.DrawString(Font, "Force Feedback", new Microsoft.Xna.Framework.Vector2(253, 853), Color.Black * OptionsFade);
                if (Option_Selected == 3)
                {
                    sb.DrawString(Font, "Force Feedback", new Microsoft.Xna.Framework.Vector2(250, 850), Color.White * OptionsFade);
                }
                else
                {
                    sb.DrawString(Font, "Force Feedback", new Microsoft.Xna.Framework.Vector2(250, 850), Color.Gray * OptionsFade);
                }
                // Any rumble strength above zero reads as Enabled.
                if (Parent.PlayerOne.RumbleStrenth > 0f)
                {
                    sb.DrawString(Font, "Enabled", new Microsoft.Xna.Framework.Vector2(653, 853), Color.Black * OptionsFade);
                }
                else
                {
                    sb.DrawString(Font, "Disabled", new Microsoft.Xna.Framework.Vector2(653, 853), Color.Black * OptionsFade);
                }

                if (Option_Selected == 3)
                {
                    if (Parent.PlayerOne.RumbleStrenth > 0f)
                    {
                        sb.DrawString(Font, "Enabled", new Microsoft.Xna.Framework.Vector2(650, 850), Color.White * OptionsFade);
                    }
                    else
                    {
                        sb.DrawString(Font, "Disabled", new Microsoft.Xna.Framework.Vector2(650, 850), Color.White * OptionsFade);
                    }
                }
                else
                {
                    if (Parent.PlayerOne.RumbleStrenth > 0f)
                    {
                        sb.DrawString(Font, "Enabled", new Microsoft.Xna.Framework.Vector2(650, 850), Color.Gray * OptionsFade);
                    }
                    else
                    {
                        sb.DrawString(Font, "Disabled", new Microsoft.Xna.Framework.Vector2(650, 850), Color.Gray * OptionsFade);
                    }
                }


                sb.DrawString(Font, "Credits", new Microsoft.Xna.Framework.Vector2(253, 953), Color.Black * OptionsFade);
                if (Option_Selected == 4)
                {
                    sb.DrawString(Font, "Credits", new Microsoft.Xna.Framework.Vector2(250, 950), Color.White * OptionsFade);
                }
                else
                {
                    sb.DrawString(Font, "Credits", new Microsoft.Xna.Framework.Vector2(250, 950), Color.Gray * OptionsFade);
                }

                // The title is centred on x 640 by subtracting half its measured width; the name
                // lines below use the same centring around x 300, 980 and 640.
                sb.DrawString(LargeFont, "Credits", new Microsoft.Xna.Framework.Vector2(645 - (LargeFont.MeasureString("Credits").X / 2), 625), Color.Black * CreditFade);
                sb.DrawString(LargeFont, "Credits", new Microsoft.Xna.Framework.Vector2(640 - (LargeFont.MeasureString("Credits").X / 2), 620), Color.White * CreditFade);


                sb.DrawString(Font, "Programmer", new Microsoft.Xna.Framework.Vector2(303 - (Font.MeasureString("Programmer").X / 2), 733), Color.Black * CreditFade);
                sb.DrawString(Font, "Rowan Hale", new Microsoft.Xna.Framework.Vector2(303 - (Font.MeasureString("Rowan Hale").X / 2), 793), Color.Black * CreditFade);
                sb.DrawString(Font, "Programmer", new Microsoft.Xna.Framework.Vector2(300 - (Font.MeasureString("Programmer").X / 2), 730), Color.White * CreditFade);
                sb.DrawString(Font, "Rowan Hale", new Microsoft.Xna.Framework.Vector2(300 - (Font.MeasureString("Rowan Hale").X / 2), 790), Color.White * CreditFade);

                sb.DrawString(Font, "Art", new Microsoft.Xna.Framework.Vector2(983 - (Font.MeasureString("Art").X / 2), 733), Color.Black * CreditFade);
                sb.DrawString(Font, "Dana Fielding", new Microsoft.Xna.Framework.Vector2(983 - (Font.MeasureString("Dana Fielding").X / 2), 793), Color.Black * CreditFade);
                sb.DrawString(Font, "Art", new Microsoft.Xna.Framework.Vector2(980 - (Font.MeasureString("Art").X / 2), 730), Color.White * CreditFade);
                sb.DrawString(Font, "Dana Fielding", new Microsoft.Xna.Framework.Vector2(980 - (Font.MeasureString("Dana Fielding").X / 2), 790), Color.White * CreditFade);

                sb.DrawString(Font, "Music and Sound Effects", new Microsoft.Xna.Framework.Vector2(643 - (Font.MeasureString("Music and Sound Effects").X / 2), 863), Color.Black * CreditFade);
                sb.DrawString(Font, "Chris Marlow", new Microsoft.Xna.Framework.Vector2(643 - (Font.MeasureString("Chris Marlow").X / 2), 923), Color.Black * CreditFade);
                sb.DrawString(Font, "Music and Sound Effects", new Microsoft.Xna.Framework.Vector2(640 - (Font.MeasureString("Music and Sound Effects").X / 2), 860), Color.White * CreditFade);
                sb.DrawString(Font, "Chris Marlow", new Microsoft.Xna.Framework.Vector2(640 - (Font.MeasureString("Chris Marlow").X / 2), 920), Color.White * CreditFade);

                // With no purchase error the stage picker is drawn; otherwise the error overlay
                // takes its place until a press clears the code.
                if (ErrorBuyingGame == 0)
                {
                    //yay stage select
                    sb.DrawString(Font, "Section One", new Microsoft.Xna.Framework.Vector2(243, 653), Color.Black * StageSelectFade);
                    if (CurrentStageSelected == 1)
                    {
                        sb.DrawString(Font, "Section One", new Microsoft.Xna.Framework.Vector2((240), 650), Color.White * StageSelectFade);
                    }
                    else
                    {
                        sb.DrawString(Font, "Section One", new Microsoft.Xna.Framework.Vector2((240), 650), Color.Gray * StageSelectFade);
                    }


                    sb.DrawString(Font, "Section Two", new Microsoft.Xna.Framework.Vector2(243, 753), Color.Black * StageSelectFade);
                    // Each section label gets a black shadow; a gray copy when it is unlocked and
                    // the game is not a trial; and a white copy over that when the cursor is on
                    // it. Locked, unselected sections show only the shadow.
                    if (NumberOfStagesAvaiblile > 1 && !IsTrailMode)
                    {
                        sb.DrawString(Font, "Section Two", new Microsoft.Xna.Framework.Vector2((240), 750), Color.Gray * StageSelectFade);
                    }
                    if (CurrentStageSelected == 2)
                    {
                        sb.DrawString(Font, "Section Two", new Microsoft.Xna.Framework.Vector2((240), 750), Color.White * StageSelectFade);
                    }


                    sb.DrawString(Font, "Section Three", new Microsoft.Xna.Framework.Vector2(243, 853), Color.Black * StageSelectFade);
                    if (NumberOfStagesAvaiblile > 2 && !IsTrailMode)
                    {
                        sb.DrawString(Font, "Section Three", new Microsoft.Xna.Framework.Vector2((240), 850), Color.Gray * StageSelectFade);
                    }
                    if (CurrentStageSelected == 3)
                    {
                        sb.DrawString(Font, "Section Three", new Microsoft.Xna.Framework.Vector2((240), 850), Color.White * StageSelectFade);
                    }


                    sb.DrawString(Font, "Section Four", new Microsoft.Xna.Framework.Vector2(243, 953), Color.Black * StageSelectFade);
                    if (NumberOfStagesAvaiblile > 3 && !IsTrailMode)
                    {
                        sb.DrawString(Font, "Section Four", new Microsoft.Xna.Framework.Vector2((240), 950), Color.Gray * StageSelectFade);
                    }
                    if (CurrentStageSelected == 4)
                    {
                        sb.DrawString(Font, "Section Four", new Microsoft.Xna.Framework.Vector2((240), 950), Color.White * StageSelectFade);
                    }


                    // A cursor on a stage beyond NumberOfStagesAvaiblile shows the unlock hint.
                    // Otherwise, in trial mode, the purchase prompt is shown instead.
                    if ((CurrentStageSelected == 2 && NumberOfStagesAvaiblile < 2) || (CurrentStageSelected == 3 && NumberOfStagesAvaiblile < 3) || (CurrentStageSelected == 4 && NumberOfStagesAvaiblile < 4))
                    {
                        sb.DrawString(Font, "You need to get higher in the game", new Microsoft.Xna.Framework.Vector2(503, 753), Color.Black * StageSelectFade);
                        sb.DrawString(Font, "to unlock this starting point", new Microsoft.Xna.Framework.Vector2(573, 853), Color.Black * StageSelectFade);
                        sb.DrawString(Font, "You need to get higher in the game", new Microsoft.Xna.Framework.Vector2(500, 750), Color.White * StageSelectFade);
                        sb.DrawString(Font, "to unlock this starting point", new Microsoft.Xna.Framework.Vector2(570, 850), Color.White * StageSelectFade);
                    }
                    else
                    {
                        // In trial mode, stages above 1 add the "purchase" explanation above the X
                        // prompt; on stage 1 only the X prompt is shown, placed higher.
                        if (IsTrailMode == true)
                        {
                            if (CurrentStageSelected > 1)
                            {
                                sb.DrawString(Font, "You need purchase the game", new Microsoft.Xna.Framework.Vector2(573, 703), Color.Black * StageSelectFade);
                                sb.DrawString(Font, "to unlock this starting point", new Microsoft.Xna.Framework.Vector2(573, 783), Color.Black * StageSelectFade);
                                sb.DrawString(Font, "You need purchase the game", new Microsoft.Xna.Framework.Vector2(570, 700), Color.White * StageSelectFade);
                                sb.DrawString(Font, "to unlock this starting point", new Microsoft.Xna.Framework.Vector2(570, 780), Color.White * StageSelectFade);

                                sb.DrawString(Font, "Press  X  to purchase the game.", new Microsoft.Xna.Framework.Vector2(573, 883), Color.Black * StageSelectFade);
                                sb.DrawString(Font, "Press  X  to purchase the game.", new Microsoft.Xna.Framework.Vector2(570, 880), Color.White * StageSelectFade);
                                sb.Draw(Parent.Texture_Button_X, new Microsoft.Xna.Framework.Vector2(674, 896), Color.White * StageSelectFade);
                            }
                            else
                            {
                                sb.DrawString(Font, "Press  X  to purchase the game.", new Microsoft.Xna.Framework.Vector2(573, 783), Color.Black * StageSelectFade);
                                sb.DrawString(Font, "Press  X  to purchase the game.", new Microsoft.Xna.Framework.Vector2(570, 780), Color.White * StageSelectFade);
                                sb.Draw(Parent.Texture_Button_X, new Microsoft.Xna.Framework.Vector2(674, 796), Color.White * StageSelectFade);
                            }
                        }
                    }
                }
                else
                { 
                    // A translucent lava fill dims everything behind the error text; the text is
                    // not faded, so it appears at full strength as soon as the code is set.
                    sb.Draw(Parent.Lava.Below, new Rectangle(0, 0, 1280, 720), Color.White * 0.6f);
                    sb.DrawString(LargeFont, "Error", new Microsoft.Xna.Framework.Vector2(643 - (LargeFont.MeasureString("Error").X / 2), 403), Color.Black);
                    sb.DrawString(LargeFont, "Error", new Microsoft.Xna.Framework.Vector2(640 - (LargeFont.MeasureString("Error").X / 2), 400), Color.White);
                    // Codes 1 to 4 match the checks in Update's X handling: no signed-in gamer,
                    // not signed in online, no purchase privilege, and a failed marketplace call.
                    if (ErrorBuyingGame == 1)
                    {
                        sb.DrawString(Font, "You must be signed in to purchase this game.", new Microsoft.Xna.Framework.Vector2(233, 703), Color.Black);
                        sb.DrawString(Font, "You must be signed in to purchase this game.", new Microsoft.Xna.Framework.Vector2(230, 700), Color.White);
                    }
                    else if (ErrorBuyingGame == 2)
                    {
                        sb.DrawString(Font, "You must be signed in to xbox live purchase this game.", new Microsoft.Xna.Framework.Vector2(143, 703), Color.Black);
                        sb.DrawString(Font, "You must be signed in to xbox live purchase this game.", new Microsoft.Xna.Framework.Vector2(140, 700), Color.White);
                    }
                    else if (ErrorBuyingGame == 3)
                    {
                        sb.DrawString(Font, "You must have permission to purchase this game.", new Microsoft.Xna.Framework.Vector2(183, 663), Color.Black);
                        sb.DrawString(Font, "You must have permission to purchase this game.", new Microsoft.Xna.Framework.Vector2(180, 660), Color.White);
                        sb.DrawString(Font, "Please use an account that is allowed to purchase games.", new Microsoft.Xna.Framework.Vector2(113, 743), Color.Black);
                        sb.DrawString(Font, "Please use an account that is allowed to purchase games.", new Microsoft.Xna.Framework.Vector2(110, 740), Color.White);
                    }
                    else if (ErrorBuyingGame == 4)
                    {
                        sb.DrawString(Font, "There was an unknown error. Please try again.", new Microsoft.Xna.Framework.Vector2(223, 703), Color.Black);
                        sb.DrawString(Font, "There was an unknown error. Please try again.", new Microsoft.Xna.Framework.Vector2(220, 700), Color.White);
                    }
                    sb.DrawString(Font, "Continue", new Microsoft.Xna.Framework.Vector2(503, 903), Color.Black);
                    sb.DrawString(Font, "Continue", new Microsoft.Xna.Framework.Vector2(500, 900), Color.White);
                    sb.Draw(Parent.Texture_Button_A, new Microsoft.Xna.Framework.Vector2(670, 916), Color.White);
                }                 
            }
            else
            {
                // The phase grows by dt/1000 and jumps down by 2 after passing 1, so its absolute
                // value runs 1 → 0 → 1. For example, 1.01 becomes -0.99, which shows as 0.99,
                // giving a pulse of about 2 seconds.
                Fade += dt / 1000;
                if (Fade > 1)
                {
                    Fade -= 2;
                }
                sb.Draw(PressAToPlay, new Microsoft.Xna.Framework.Vector2(640 - PressAToPlay.Width / 2f, 400),Color.White * Math.Abs(Fade));
            }
            
        }
    }
}
