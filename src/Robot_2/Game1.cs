/*
 * Runs a lava-climbing platform game on the XNA framework. One game object owns the tile grid, the
 * player, lava, arm, turrets, pickups, particle effects and menus, and each frame it switches
 * between the title menu, a level editor, a running climb, practice setup and an end-of-game
 * credits screen. Update reads keyboard and pad once and passes the frame's milliseconds to
 * exactly one of UpdateCompleatedGame, UpdateGame, UpdateEditor or the menu. It then stores that
 * input as last frame's state, which every edge test in those methods compares against. Draw makes
 * the same choice, drawing world sprites offset by Camera in one sprite batch and the HUD in a
 * second, screen-space batch. World Y grows downward, so climbing lowers Y; the score comes from
 * the smallest Y reached, and the repeated reset loops restore tiles, pickups and objects between
 * runs.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.GamerServices;
using System.Collections.Generic;
using BelreRo;
using BelreRo.Audio;
using BelreRo.Networking;
using BelreRo.Storage;
using Microsoft.Xna.Framework.Net;
using System.Linq;
using ProjectMercury;
using ProjectMercury.Renderers;
#endregion

namespace Robot_2
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public class Game1 : Microsoft.Xna.Framework.Game
    {
        //gfx
        GraphicsDeviceManager graphics;
        /// <summary>
        /// gameBatch draws world sprites offset by Camera; guiBatch draws the screen-space HUD,
        /// text and panels on top of them.
        /// </summary>
        SpriteBatch gameBatch;
        SpriteBatch guiBatch;
        BackdropClassHandler Backdrops;
        /// <summary>
        /// CameraShake holds the random offset added to the camera this frame, and CameraShakeTime
        /// counts the shake down in milliseconds.
        /// </summary>
        public Vector2 CameraShake;
        public float CameraShakeTime;

        //input
        public KeyboardState Kb;
        /// <summary>
        /// Previous frame's input. A press counts as new when a key or button is down now and was
        /// up in these, and Update copies the current state here only after the mode logic has run.
        /// </summary>
        public KeyboardState LastKb;
        public GamePadState Pad;
        public GamePadState LastPad;

        //editor
        //tiles
        Texture2D Editor_Grid;
        Texture2D DefaltBrick;
        /// <summary>
        /// Level grid indexed [column, row]. LoadContent fills every cell, and a row index times
        /// TileClass.TileSize gives that row's world Y.
        /// </summary>
        public TileClass[,] Tiles = new TileClass[TileClass.HorTiles, TileClass.VerTiles];
        /// <summary>
        /// Smallest player Y reached in the current run, so lower means higher up the tower.
        /// PositiveInfinity means nothing is recorded yet, which hides the score and height
        /// readouts.
        /// </summary>
        public float CurrentHighestPoint = float.PositiveInfinity;

        //gui
        public Texture2D HelthBar;
        public Texture2D HelthBarOutline;
        public Texture2D EnergyBar;
        /// <summary>
        /// Milliseconds of slowed time left. While it is positive, tiles, turrets, lava, particles
        /// and backdrops receive a scaled-down dt.
        /// </summary>
        public float SlowDownTimeRemaining;
        AdvanceMouseClass GameMouse;
        Texture2D Menu_Button;

        /// <summary>
        /// Shows the practice how-to image. The next confirm press clears it instead of moving the
        /// lava.
        /// </summary>
        public bool HelpMode;

        //mode
        public bool Editor_Mode;
        /// <summary>
        /// Game_Mode takes priority over Editor_Mode in both Update and Draw. With neither set, the
        /// title menu runs, and CompleatedGame overrides all three in Update.
        /// </summary>
        public bool Game_Mode;

        //mobs
        public MobClass Player;
        /// <summary>
        /// Camera position saved when an editor test run starts, so leaving the run can put the
        /// editor view back where it was.
        /// </summary>
        Vector2 Editor_Pos;
        /// <summary>
        /// Player spawn in world pixels. GameLoad sets it from a checkpoint number, and the B key
        /// in the editor snaps it to the mouse's tile.
        /// </summary>
        Vector2 Editor_Start = new Vector2(100, 49750);
        /// <summary>
        /// Eight tile textures. The editor brush uses indices 0..7, and 8, one past the end, means
        /// erase.
        /// </summary>
        public Texture2D[] TileTextures = new Texture2D[8];
        public Vector2 Camera = Vector2.Zero;
        /// <summary>
        /// Editor brush index, kept within 0..8 because the wheel and the arrow keys wrap around.
        /// </summary>
        int Editor_Current_Tile = 1;
        /// <summary>
        /// Offset added to every grid cell when drawing and again when converting mouse positions
        /// back to cells, so both directions stay in step.
        /// </summary>
        Vector2 GridOffset = new Vector2(40, 0);
        public List<ObjectClass> GameObjects = new List<ObjectClass>();
        public List<TurretClass> GameTurrets = new List<TurretClass>();
        public List<UpgradeClass> GameUpgades = new List<UpgradeClass>();
        /// <summary>
        /// Pickup icons indexed by UpgradeClass.type, so the icon drawn for a pickup matches the
        /// effect UpdateGame gives that type.
        /// </summary>
        Texture2D[] UpgradeTexutre = new Texture2D[6];
        public LavaClass Lava;
        public List<BackgroundClass> GameBackdrops = new List<BackgroundClass>();
        /// <summary>
        /// Looping backdrop animations chosen by BackgroundClass.Id. The editor removes a backdrop
        /// once its Id would pass 3, which keeps the index inside these four slots.
        /// </summary>
        public TextureAnimation[] TextureBackdrops = new TextureAnimation[4];

        public SoundEffectInstance Audio_Effect_Clock_Tick;
        public SoundEffect TimeBombPickUP;
        public SoundEffect LifePickUp;

        Texture2D HeightIndecator;

        //effects
        public ParticleEffect ExsplostionEffect;
        public ParticleEffect IceEffect;
        public ParticleEffect SmokeEffect;
        public ParticleEffect FireBall;
        public ParticleEffect CrumbleEffect;
        public ParticleEffect DisaperEffect;
        public ParticleEffect BrickExspode;
        public ParticleEffect BrokenEffect;
        public ParticleEffect BublbesEffect;
        public ParticleEffect JumpEffect;
        public ParticleEffect LandEffect;
        public ParticleEffect Electricity;
        public SpriteBatchRenderer EffectRender;

        /// <summary>
        /// Reads and writes the level layout. The editor's Ctrl+S and Ctrl+L and every GameLoad go
        /// through this one instance.
        /// </summary>
        private LevelSavingAndLoading FileData = new LevelSavingAndLoading();

        //sound effects
        public SoundEffect[] Audio_Effect_Bomb = new SoundEffect[5];

        //fonts
        SpriteFont GameFont;
        SpriteFont LargeGameFont;

        //game over
        bool GameOver;
        /// <summary>
        /// Pause menu flag. While it is set, UpdateGame runs only the menu, and Update stops
        /// advancing backdrops and particles.
        /// </summary>
        public bool InGameMenu;

        public MenuClass Menu;

        //pratice mode
        public bool PraticeMode;
        /// <summary>
        /// PraticeMode covers the whole practice session, and PraticeModeEditor is its setup phase,
        /// where the player picks a start cell and a lava height instead of climbing.
        /// </summary>
        public bool PraticeModeEditor;
        /// <summary>
        /// Practice start cell in tile units once SetPraticeMode has snapped it. It is multiplied
        /// by TileClass.TileSize wherever the player is placed or the marker is drawn.
        /// </summary>
        public Vector2 PraticeStartPos = new Vector2(100, 49750);
        /// <summary>
        /// Lava height saved when a practice run starts and restored when that run ends or the
        /// player dies in it.
        /// </summary>
        public float PraticeLavaheight = 49900;

        public armClass Arm;

        //game info
        public int Attempts;
        /// <summary>
        /// Best, meaning smallest, Y over finished runs. It is PositiveInfinity until the first
        /// recorded run, and practice setup will not move the start cell above it.
        /// </summary>
        public float PersonalBest = float.PositiveInfinity;

        //bench marking
        int PerformanceIncressTop;
        /// <summary>
        /// Row window for tile updates and drawing. Rows above the top index are skipped, and
        /// during play rows at or past the bottom index are skipped as well.
        /// </summary>
        int PerformanceIncressBottom;

        //tutorial
        public bool ShowTutorial = true;
        public bool ShowingTutorial;
        /// <summary>
        /// Highest tutorial shown so far. Each trigger fires only when this is below its number, so
        /// panels appear in order and at most once until ResetShowTutorial.
        /// </summary>
        public int CurrentTutorial;

        //compleated game
        public bool CompleatedGame;
        /// <summary>
        /// Milliseconds since the top of the tower was reached. It becomes NegativeInfinity once
        /// the credits begin.
        /// </summary>
        float CompleateGameTimer;

        //controls
        public Texture2D TutorialBg;
        public Vector2 TutorialPos = new Vector2(240, 100);
        public Texture2D Texture_Left_TumbStick;
        public Texture2D Texture_D_Pad;
        public Texture2D Texture_Button_A;
        public Texture2D Texture_Button_B;
        public Texture2D Texture_Button_X;

        /// <summary>
        /// Milliseconds left in the start-of-run countdown. Gameplay is held while it is above
        /// zero, and it keeps falling to -200 only so the Go! text can fade out.
        /// </summary>
        public float GetReadyCountDown = 2000;

        public GameTransistionsClass GameTransistions = new GameTransistionsClass();

        public MusicClass GameMusic;

        public ScoreBoard LeaderBoard;

        /// <summary>
        /// Level board scores copied in by GameLoad, with -1 marking unused slots.
        /// </summary>
        public float[] ScoreLoc = new float[1000];

        public GetDeviceClass StorageDeviceHandler = new GetDeviceClass();

        Texture2D texturePratice;

        public ProfileSavingLoading ProfileSaveLoad;
        public bool LoadSoon;

        public ProfileHandlerClass PlayerOne;

        public Effect TimeDistorationEffect;
        public RenderTarget2D DistortionTarget;
        public RenderTarget2D HeatTarget;
        /// <summary>
        /// Bonus and offset added to the height to make the score. Pickups add to it, and later
        /// start points set it negative so the score counts only the climb from there.
        /// </summary>
        public int CurrentScore = 0;

        int frames;
        int fps;
        float time;

        /// <summary>
        /// EffectMatrix shifts particle effects by the camera, and FullEffectMatrix shifts only by
        /// the player's X. Both are rebuilt at the end of Draw, after the particles have been
        /// rendered, so particles drawn in a frame use the previous frame's matrix.
        /// </summary>
        Matrix EffectMatrix;
        Matrix FullEffectMatrix;

        Texture2D LastScreen;

        /// <summary>
        /// Vertical offset of the credits. It decreases as they scroll upward.
        /// </summary>
        float CompleateGameScrole;

        public float HoldDown;

        public bool ShownOutOfEnergyTutorial;

        /// <summary>
        /// Pulse state for the time-bomb and life HUD icons after a pickup. The flag turns the
        /// pulse on, Timer* drives the scale, and TotalTimer* ends it after 6000 ms.
        /// </summary>
        bool AnimateTimeIcon;
        bool AnimateLifeIcon;

        float TimerTimeIcon;
        float TimerLifeIcon;

        float TotalTimerTime;
        float TotalTimerLife;

        /// <summary>
        /// Runs from -1 to 1 and wraps. Its absolute value sets the blinking alpha of the menu
        /// cursor.
        /// </summary>
        float Flasher = 0;

        /// <summary>
        /// Set while the Restart / Check Point sub-menu of the pause menu is open.
        /// </summary>
        bool RetryOption;

        /// <summary>
        /// CurrentOpt is the pause menu entry, 1 to 3 from top to bottom. CurrentRetryOptions is 1
        /// for a restart and 2 for a checkpoint.
        /// </summary>
        byte CurrentOpt = 1;
        byte CurrentRetryOptions = 1;

        /// <summary>
        /// Lets the title screen scroll the camera upward one pixel per drawn frame.
        /// </summary>
        bool MoveCamUp = true;

        public Game1()
        {
            // A fixed 1280x720 back buffer, which matches the render targets and the hard-coded
            // HUD positions used throughout Draw.
            graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";

            graphics.PreferredBackBufferWidth = 1280;
            graphics.PreferredBackBufferHeight = 720;

            //xbox live 
            Components.Add(new GamerServicesComponent(this));

            // The gamer services component added above is what Guide.IsVisible and
            // Gamer.SignedInGamers in this class work through. The level board is then seeded with
            // four fixed entries before any player score is added.
            LeaderBoard = new ScoreBoard(true, this.Content, this);
            LeaderBoard.Add_Score("SkyClimber7", 33866, "lvl1");
            LeaderBoard.Add_Score("Lanvevio", 60701, "lvl1");
            LeaderBoard.Add_Score("LavaDodger", 24857, "lvl1");
            LeaderBoard.Add_Score("Zalneto", 180, "lvl1");

            ProfileSaveLoad = new ProfileSavingLoading(this);

            PlayerOne = new ProfileHandlerClass(this);
            // When the profile handler reports a sign-out, SignedOut resets the game to the title
            // menu.
            PlayerOne.SignedOut += new ProfileHandlerClass.SignOut(SignedOut);
        }

        /// <summary>
        /// Returns to the title menu and clears per-player progress: personal best, attempt count
        /// and slowed time. It relies on LoadContent having already created Menu, Lava, Arm and
        /// every tile.
        /// </summary>
        public void SignedOut()
        {
            Game_Mode = false;
            InGameMenu = false;
            SlowDownTimeRemaining = 0;
            PersonalBest = float.PositiveInfinity;
            Attempts = 0;
            Menu.Reset();
            Lava.Reset();
            Arm.Reset();
            // Only the BlowUp flags are cleared here. The rest of each tile's state is restored by
            // the reset loops when the next run starts.
            for (int r = 0; r < TileClass.HorTiles; r++)
            {
                for (int t = 0; t < TileClass.VerTiles; t++)
                {
                    Tiles[r, t].BlowUp = false;
                }
            }
        }

        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
        }

        /// <summary>
        /// LoadContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        protected override void LoadContent()
        {
            // Each playlist holds one song and is switched by name with ChangePlayList. The game
            // starts on "menu", and GameLoad later switches to "game".
            GameTransistions.LoadContent(Content);

            GameMusic = new MusicClass();
            GameMusic.NewPlayList("game");
            GameMusic.AddToPlayList(Content.Load<Song>(@"audio\music\in game1"), "game");
            GameMusic.NewPlayList("lift");
            GameMusic.AddToPlayList(Content.Load<Song>(@"audio\music\in game2"), "lift");
            GameMusic.NewPlayList("rapid");
            GameMusic.AddToPlayList(Content.Load<Song>(@"audio\music\in game3"), "rapid");
            GameMusic.NewPlayList("menu");
            GameMusic.AddToPlayList(Content.Load<Song>(@"audio\music\menu"), "menu");
            GameMusic.ChangePlayList("menu");

            //loading graphics
            gameBatch = new SpriteBatch(GraphicsDevice);
            guiBatch = new SpriteBatch(GraphicsDevice);

            Backdrops = new BackdropClassHandler(Content);

            HeightIndecator = Content.Load<Texture2D>(@"imgs\gui\beam");

            Editor_Grid = Content.Load<Texture2D>(@"imgs\tiles\tile0");
            DefaltBrick = Content.Load<Texture2D>(@"imgs\tiles\tile1");
            HelthBar = Content.Load<Texture2D>(@"imgs\gui\helth");
            EnergyBar = Content.Load<Texture2D>(@"imgs\gui\energy");
            HelthBarOutline = Content.Load<Texture2D>(@"imgs\gui\helthoutline");

            // Slot index equals the pickup type code, which UpdateGame uses to decide the effect
            // and Draw uses to pick this icon.
            UpgradeTexutre[0] = Content.Load<Texture2D>(@"imgs\mobs\helthpack");
            UpgradeTexutre[1] = Content.Load<Texture2D>(@"imgs\mobs\Energypack");
            UpgradeTexutre[2] = Content.Load<Texture2D>(@"imgs\mobs\TimePack");
            UpgradeTexutre[3] = Content.Load<Texture2D>(@"imgs\mobs\LifePack");
            UpgradeTexutre[4] = Content.Load<Texture2D>(@"imgs\mobs\BombPack");
            UpgradeTexutre[5] = Content.Load<Texture2D>(@"imgs\mobs\CheckPoint");

            // Every backdrop animation loops. The array index is the Id a BackgroundClass carries.
            TextureBackdrops[0] = new TextureAnimation(Content.Load<Texture2D>(@"imgs\backdrops\up"), 4, 100);
            TextureBackdrops[0].Looped = true;
            TextureBackdrops[1] = new TextureAnimation(Content.Load<Texture2D>(@"imgs\backdrops\down"), 4, 100);
            TextureBackdrops[1].Looped = true;
            TextureBackdrops[2] = new TextureAnimation(Content.Load<Texture2D>(@"imgs\backdrops\left"), 4, 100);
            TextureBackdrops[2].Looped = true;
            TextureBackdrops[3] = new TextureAnimation(Content.Load<Texture2D>(@"imgs\backdrops\right"), 4, 100);
            TextureBackdrops[3].Looped = true;

            texturePratice = Content.Load<Texture2D>(@"imgs\gui\tutorial");

            TimeBombPickUP = Content.Load<SoundEffect>(@"audio\effects\time bomb pick up");
            LifePickUp = Content.Load<SoundEffect>(@"audio\effects\extra life");

            TimeDistorationEffect = Content.Load<Effect>(@"shaders\timedistortion");
            // Render targets sized to the 1280x720 back buffer.
            DistortionTarget = new RenderTarget2D(GraphicsDevice, 1280, 720);
            HeatTarget = new RenderTarget2D(GraphicsDevice, 1280, 720);
            GameMouse = new AdvanceMouseClass(Content);

            // The mouse cursor is shown only when the editor flag is already set at the time
            // content loads.
            if (Editor_Mode)
                IsMouseVisible = true;

            // TileTextures[i] is loaded from file tile(i+1), so brush index 0 paints with tile1
            // and index 7 with tile8.
            for (int i = 0; i < TileTextures.Length; i++)
            {
                TileTextures[i] = Content.Load<Texture2D>(@"imgs\tiles\tile" + (i + 1).ToString());
            }
            // Every cell gets a tile object. The outer columns, the top row and the bottom four
            // rows get texture 0, forming the frame that the editor refuses to paint over.
            for (int x = 0; x < TileClass.HorTiles; x++)
            {
                for (int y = 0; y < TileClass.VerTiles; y++)
                {
                    Tiles[x, y] = new TileClass(this);

                    if (x == 0 || x == TileClass.HorTiles - 1 || y == 0 || y >= TileClass.VerTiles - 4)
                        Tiles[x, y].ChangeTexture(0, TileTextures);
                }
            }

            // The camera starts at its lowest allowed position, the same value UpdateGame and the
            // lava-follow code clamp it to.
            Camera.Y = 49250;

            Player = new MobClass(Content, this);
            Lava = new LavaClass(Content);

            GameFont = Content.Load<SpriteFont>("fonts/gobbledegook");
            LargeGameFont = Content.Load<SpriteFont>("fonts/largegobbledegook");

            Menu_Button = Content.Load<Texture2D>("imgs/gui/button");

            Menu = new MenuClass(this);

            //purticles's
            EffectRender = new SpriteBatchRenderer() { GraphicsDeviceService = graphics };
            // The particle renderer draws through this game's graphics device. Each effect below
            // is loaded and initialised here, before Update or Draw can touch it.
            EffectRender.LoadContent(Content);

            //loading effects
            ExsplostionEffect = Content.Load<ParticleEffect>(@"effects\Explosion_new");
            ExsplostionEffect.LoadContent(Content);
            ExsplostionEffect.Initialise();

            IceEffect = Content.Load<ParticleEffect>(@"effects/iceparticals");
            IceEffect.LoadContent(Content);
            IceEffect.Initialise();

            SmokeEffect = Content.Load<ParticleEffect>("effects/smokeeffect");
            SmokeEffect.LoadContent(Content);
            SmokeEffect.Initialise();

            FireBall = Content.Load<ParticleEffect>("effects/fireball");
            FireBall.LoadContent(Content);
            FireBall.Initialise();

            CrumbleEffect = Content.Load<ParticleEffect>("effects/crumbleeffect");
            CrumbleEffect.LoadContent(Content);
            CrumbleEffect.Initialise();

            DisaperEffect = Content.Load<ParticleEffect>(@"effects/disaperbox");
            DisaperEffect.LoadContent(Content);
            DisaperEffect.Initialise();

            BrickExspode = Content.Load<ParticleEffect>(@"effects/brickexsplotion");
            BrickExspode.LoadContent(Content);
            BrickExspode.Initialise();

            BrokenEffect = Content.Load<ParticleEffect>(@"effects/broken");
            BrokenEffect.LoadContent(Content);
            BrokenEffect.Initialise();

            BublbesEffect = Content.Load<ParticleEffect>(@"effects/bubbles_in_lava");
            BublbesEffect.LoadContent(Content);
            BublbesEffect.Initialise();

            JumpEffect = Content.Load<ParticleEffect>(@"effects/jump_start");
            JumpEffect.LoadContent(Content);
            JumpEffect.Initialise();

            LandEffect = Content.Load<ParticleEffect>(@"effects/jump_land");
            LandEffect.LoadContent(Content);
            LandEffect.Initialise();

            Electricity = Content.Load<ParticleEffect>(@"effects/elecricity");
            Electricity.LoadContent(Content);
            Electricity.Initialise();

            TutorialBg = Content.Load<Texture2D>(@"imgs\gui\tutorial back");
            Texture_Button_A = Content.Load<Texture2D>(@"imgs\buttons\facebutton_a");
            Texture_Button_B = Content.Load<Texture2D>(@"imgs\buttons\facebutton_b");
            Texture_Button_X = Content.Load<Texture2D>(@"imgs\buttons\facebutton_x");
            Texture_Left_TumbStick = Content.Load<Texture2D>(@"imgs\buttons\left_thumbstick");
            Texture_D_Pad = Content.Load<Texture2D>(@"imgs\buttons\d-pad");

            //loading audio
            Audio_Effect_Bomb[0] = Content.Load<SoundEffect>(@"audio\effects\tnt1");
            Audio_Effect_Bomb[1] = Content.Load<SoundEffect>(@"audio\effects\tnt2");
            Audio_Effect_Bomb[2] = Content.Load<SoundEffect>(@"audio\effects\tnt3");
            Audio_Effect_Bomb[3] = Content.Load<SoundEffect>(@"audio\effects\tnt4");
            Audio_Effect_Bomb[4] = Content.Load<SoundEffect>(@"audio\effects\bomb");
            // A single looping instance, so the tick can be paused and resumed around slowed time
            // rather than restarted from the beginning.
            Audio_Effect_Clock_Tick = Content.Load<SoundEffect>(@"audio\effects\Time Bomb Active").CreateInstance();
            Audio_Effect_Clock_Tick.IsLooped = true;

            Arm = new armClass(Content.Load<Texture2D>(@"imgs/mobs/arm"), this);

            // Halves the volume of every sound effect globally.
            SoundEffect.MasterVolume = 0.5f;
        }

        /// <summary>
        /// Unload your graphics content.
        /// </summary>
        protected override void UnloadContent()
        {
            // Lets the leaderboard release what it holds when the game unloads.
            LeaderBoard.UnloadContent();
        }

        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime)
        {
            // The per-frame bomb counter is cleared before anything can add to it this frame. Once
            // fewer than 100 ms of shake remain, the strength drops to zero, so the last stretch
            // of a shake and any idle time add no offset.
            NumberOfBombThisUpdate = 0;
            //screen shake
            if (CameraShakeTime < 100)
                CamerShakeStrenth = 0;

            // While the system guide is open, input is not read, so Kb and Pad keep last frame's
            // values and no new edges appear.
            if (!Microsoft.Xna.Framework.GamerServices.Guide.IsVisible)
            {
                Kb = Keyboard.GetState();
                Pad = GamePad.GetState(PlayerOne.Controler);
            }

            //checking for controler
            if (Game_Mode && !ShowingTutorial)
            {
                // During play, unless a tutorial panel is waiting, an open guide or a disconnected
                // pad forces the pause menu, so the climb never runs without the player able to
                // control it.
                if (!Microsoft.Xna.Framework.GamerServices.Guide.IsVisible)
                {
                    if (!Pad.IsConnected)
                    {
                        InGameMenu = true;
                    }
                }
                else
                {
                    InGameMenu = true;
                }
            }

            //handles profiles (logging in out etc)
            PlayerOne.Update(ref gameTime);

            //loading in from storage device
            if (LoadSoon)
            {
                // Waits until a storage device is ready (GotDevice 2) and the controlling player
                // is signed in, retrying every frame until both hold. The profile is read from a
                // file named after the gamertag, and the flag clears only after that load.
                if (StorageDeviceHandler.GotDevice == 2 && Gamer.SignedInGamers.Count > 0 && Gamer.SignedInGamers[PlayerOne.Controler] != null)
                {
                    ProfileSaveLoad.Load(StorageDeviceHandler.MainDevice, Gamer.SignedInGamers[PlayerOne.Controler].Gamertag + ".sav");
                    LoadSoon = false;
                }
            }

            //actual game
            if (!CompleatedGame)
            {
                // Exactly one mode update runs per frame, each taking milliseconds. Game mode wins
                // over the editor, and the editor wins over the title menu.
                if (Game_Mode)
                    UpdateGame((float)gameTime.ElapsedGameTime.TotalMilliseconds);
                else
                {
                    if (Editor_Mode)
                        UpdateEditor((float)gameTime.ElapsedGameTime.TotalMilliseconds);
                    else
                        Menu.Update((float)gameTime.ElapsedGameTime.TotalMilliseconds);
                }
            }
            else
            {
                UpdateCompleatedGame((float)gameTime.ElapsedGameTime.TotalMilliseconds);
            }
            
            // Saved after the mode logic, so every edge check made above compared this frame with
            // the last one.
            LastKb = Kb;
            LastPad = Pad;

            //updating storage device
            StorageDeviceHandler.Update(PlayerOne.Controler, ref gameTime);
            // The leaderboard follows the current storage device and controlling pad every frame.
            LeaderBoard.HardDisk = StorageDeviceHandler.MainDevice;
            LeaderBoard.ControlingPlayer = PlayerOne.Controler;

            // Nothing in this block runs while paused, which freezes backdrops and particles
            // behind the menu.
            if (!InGameMenu)
            {
                //updating backdrop animations
                for (int i = 0; i < TextureBackdrops.Length; i++)
                {
                    TextureBackdrops[i].Update((float)gameTime.ElapsedGameTime.TotalMilliseconds);
                }

                // In slowed time, particles and backdrops run at 0.3 of real time and smoke at
                // 0.5. Particle updates take seconds while backdrops take milliseconds; for
                // example, a 16 ms frame gives the particles 0.0048 s.
                if (SlowDownTimeRemaining > 0)
                {
                    ExsplostionEffect.Update((float)gameTime.ElapsedGameTime.TotalSeconds * 0.3f);
                    FireBall.Update((float)gameTime.ElapsedGameTime.TotalSeconds * 0.3f);
                    CrumbleEffect.Update((float)gameTime.ElapsedGameTime.TotalSeconds * 0.3f);
                    DisaperEffect.Update((float)gameTime.ElapsedGameTime.TotalSeconds * 0.3f);
                    BrickExspode.Update((float)gameTime.ElapsedGameTime.TotalSeconds * 0.3f);
                    BrokenEffect.Update((float)gameTime.ElapsedGameTime.TotalSeconds * 0.3f);
                    BublbesEffect.Update((float)gameTime.ElapsedGameTime.TotalSeconds * 0.3f);
                    SmokeEffect.Update((float)gameTime.ElapsedGameTime.TotalSeconds * 0.5f);
                    IceEffect.Update((float)gameTime.ElapsedGameTime.TotalSeconds * 0.3f);
                    JumpEffect.Update((float)gameTime.ElapsedGameTime.TotalSeconds * 0.3f);
                    LandEffect.Update((float)gameTime.ElapsedGameTime.TotalSeconds * 0.3f);
                    Electricity.Update((float)gameTime.ElapsedGameTime.TotalSeconds * 0.3f);

                    Backdrops.Update((float)gameTime.ElapsedGameTime.TotalMilliseconds * 0.3f, ref Camera);
                }
                else
                {
                    Backdrops.Update((float)gameTime.ElapsedGameTime.TotalMilliseconds, ref Camera);
                    ExsplostionEffect.Update((float)gameTime.ElapsedGameTime.TotalSeconds);
                    FireBall.Update((float)gameTime.ElapsedGameTime.TotalSeconds);
                    CrumbleEffect.Update((float)gameTime.ElapsedGameTime.TotalSeconds);
                    SmokeEffect.Update((float)gameTime.ElapsedGameTime.TotalSeconds);
                    IceEffect.Update((float)gameTime.ElapsedGameTime.TotalSeconds);
                    DisaperEffect.Update((float)gameTime.ElapsedGameTime.TotalSeconds);
                    BrickExspode.Update((float)gameTime.ElapsedGameTime.TotalSeconds);
                    BublbesEffect.Update((float)gameTime.ElapsedGameTime.TotalSeconds);
                    BrokenEffect.Update((float)gameTime.ElapsedGameTime.TotalSeconds);
                    JumpEffect.Update((float)gameTime.ElapsedGameTime.TotalSeconds);
                    LandEffect.Update((float)gameTime.ElapsedGameTime.TotalSeconds);
                    Electricity.Update((float)gameTime.ElapsedGameTime.TotalSeconds);
                }
            }

            // The leaderboard, music and screen transitions keep running in every mode, paused or
            // not.
            LeaderBoard.Update((float)gameTime.ElapsedGameTime.TotalMilliseconds);

            //music
            GameMusic.Update((float)gameTime.ElapsedGameTime.TotalMilliseconds);

            GameTransistions.Update((float)gameTime.ElapsedGameTime.TotalMilliseconds);

            base.Update(gameTime);
        }

        /// <summary>
        /// Cleared at the start of every Update. Code that counts bombs adds to it during the
        /// frame.
        /// </summary>
        public int NumberOfBombThisUpdate;

        /// <summary>
        /// Multiplier for the random camera shake offset. Update sets it to zero whenever less than
        /// 100 ms of shake remain.
        /// </summary>
        public float CamerShakeStrenth = 1;

        /// <summary>
        /// Starts a climb from start point loc. Values 1 to 4 choose a spawn, and any other value
        /// keeps the previous Editor_Start. It counts an attempt, reloads the level, places the
        /// player, grants bonuses for pickups below the start, turns turrets on, places the lava,
        /// fills ScoreLoc and switches to game music. For loc 1, CurrentScore is left as it was.
        /// </summary>
        public void GameLoad(byte loc)
        {
            Attempts++;
            FileData.Load(ref Tiles, TileTextures, ref GameObjects, Content, this);

            // Each later start's CurrentScore cancels its height so the score begins at 10. For
            // loc 2, 49760 - 44350 = 5410, minus 5400 gives 10, and loc 3 and loc 4 work out the
            // same way. Loc 1 at Y 49750 already gives 10.
            if (loc == 1)
            {
                Editor_Start = new Vector2(100, 49750);
            }

            if (loc == 2)
            {
                Editor_Start = new Vector2(850, 44350);
                CurrentScore = -5400;
            }

            if (loc == 3)
            {
                Editor_Start = new Vector2(550, 37400);
                CurrentScore = -12350;
            }

            if (loc == 4)
            {
                Editor_Start = new Vector2(650, 29850);
                CurrentScore = -19900;
            }

            // The spawn is placed before the pickup loop, but the loop compares against
            // Editor_Start, not the player.
            Player.Set(Editor_Start);

            // Pickups lower than the start (larger Y) lie behind the player, so their effects are
            // granted up front: +5 max energy, +10 max health or one more time bomb. Energy or
            // health is refilled to the new maximum.
            for (int i = 0; i < GameUpgades.Count; i++)
            {
                if (GameUpgades[i].Pos.Y > Editor_Start.Y)
                {
                    if (GameUpgades[i].type == 1)
                    {
                        Player.MaxEnergy += 5;
                        Player.Energy = Player.MaxEnergy;
                    }
                    else if (GameUpgades[i].type == 0)
                    {
                        Player.MaxHelth += 10;
                        Player.Helth = Player.MaxHelth;
                    }
                    else if (GameUpgades[i].type == 2)
                    {
                        Player.TimeBombs++;
                    }
                }
            }


            // Every turret is switched on for the new run.
            for (int i = 0; i < GameTurrets.Count; i++)
            {
                GameTurrets[i].Actiavated = true;
            }

            // Lava.Reset receives the spawn Y plus 300, 350 or 250 for loc 2, 3 or 4, and the
            // spawn Y itself for any other start.
            if (loc == 2)
            {
                Lava.Reset(Editor_Start.Y + 300);
            }
            else if (loc == 3)
            {
                Lava.Reset(Editor_Start.Y + 350);
            }
            else if (loc == 4)
            {
                Lava.Reset(Editor_Start.Y + 250);
            }
            else
            {
                Lava.Reset(Editor_Start.Y);
            }

            Arm.Reset();
            Game_Mode = true;

            // ScoreLoc is cleared to -1, then filled in order with the level board's scores, cast
            // to whole numbers.
            for (int i = 0; i < ScoreLoc.Length; i++)
            {
                ScoreLoc[i] = -1;
            }
            if (LeaderBoard.LevelScores.ContainsKey("lvl1"))
                for (int i = 0; i < LeaderBoard.LevelScores["lvl1"].Scores.Count; i++)
                {
                    ScoreLoc[i] = (int)LeaderBoard.LevelScores["lvl1"].Scores[i].Score;
                }

            SlowDownTimeRemaining = 0;
            GameMusic.ChangePlayList("game");

            // No checkpoint is set yet. The retry menu treats Vector2.Zero as meaning none.
            Player._CheckPointPos = Vector2.Zero;
        }

        /// <summary>
        /// Level editor controls. The wheel or Up/Down pick the brush, the mouse near the top or
        /// bottom edge scrolls, middle click toggles turrets, right click toggles objects, keys 1
        /// to 6 toggle pickups, Ctrl+left click cycles backdrops and a left drag paints tiles. The
        /// method also updates the tiles in view and handles B for spawn, T for a test run and
        /// Ctrl+S / Ctrl+L.
        /// </summary>
        public void UpdateEditor(float dt)
        {
            GameMouse.Update(ref Camera, ref dt);

            if (GameMouse.WheelChangeBy != 0)
            {
                // The brush wraps around. Below 0 lands on 8 and above 8 lands on 0, so a large
                // step wraps to the far end; for example, 7 plus a change of 3 gives 10, which
                // becomes 0.
                Editor_Current_Tile += GameMouse.WheelChangeBy;
                if (Editor_Current_Tile < 0)
                    Editor_Current_Tile = 8;
                if (Editor_Current_Tile > 8)
                    Editor_Current_Tile = 0;
            }

            // Up and Down step the brush once per press, but the same keys also scroll the camera
            // 100 pixels per frame for as long as they are held.
            if (Kb.IsKeyDown(Keys.Up) & LastKb.IsKeyUp(Keys.Up))
            {
                Editor_Current_Tile--;
                if (Editor_Current_Tile < 0)
                    Editor_Current_Tile = 8;
            }
            if (Kb.IsKeyDown(Keys.Down) & LastKb.IsKeyUp(Keys.Down))
            {
                Editor_Current_Tile++;
                if (Editor_Current_Tile > 8)
                    Editor_Current_Tile = 0;
            }

            //scroll skreen
            if (GameMouse.Screen_Pos.Y < 50)
            {
                // The mouse within 50 pixels of the top edge scrolls up 10 per frame, and below
                // 670 (50 from the 720-pixel bottom) it scrolls down.
                Camera.Y -= 10;
            }

            if (GameMouse.Screen_Pos.Y > 670)
            {
                Camera.Y += 10;
            }

            if (GameMouse.ClickedM)
            {
                // Mouse world position to cell: divide by the tile size, add the grid offset in
                // tiles, shift left by 1.6 cells, then truncate toward zero. Every editor action
                // below repeats this same conversion.
                Vector2 p = GameMouse.Editor_Pos / TileClass.TileSize;
                p += GridOffset / TileClass.TileSize;
                p.X -= 1.6f;
                p.X = (int)p.X;

                p.Y = (int)p.Y;

                // If the snapped point lies inside an existing turret's 45x50 box, that turret is
                // removed; otherwise a turret is added at the cell's pixel position. Only the
                // first match is removed.
                bool Handled = false;
                for (int i = 0; i < GameTurrets.Count; i++)
                {
                    if (new Rectangle((int)GameTurrets[i].Pos.X, (int)GameTurrets[i].Pos.Y, 45, 50).Contains(new Point((int)(p.X * TileClass.TileSize), (int)(p.Y * TileClass.TileSize))))
                    {
                        GameTurrets.RemoveAt(i);
                        Handled = true;
                        break;
                    }
                }
                if (!Handled)
                {
                    GameTurrets.Add(new TurretClass(this, p * TileClass.TileSize));
                }
            }

            if (GameMouse.ClickedR)
            {
                Vector2 p = GameMouse.Editor_Pos / TileClass.TileSize;
                p += GridOffset / TileClass.TileSize;
                p.X -= 1.6f;
                p.X = (int)p.X;

                p.Y = (int)p.Y;

                // Right click applies the same toggle to objects, using the same 45x50 box.
                bool Handled = false;
                for (int i = 0; i < GameObjects.Count; i++)
                {
                    if (new Rectangle((int)GameObjects[i].Pos.X, (int)GameObjects[i].Pos.Y, 45, 50).Contains(new Point((int)(p.X * TileClass.TileSize), (int)(p.Y * TileClass.TileSize))))
                    {
                        GameObjects.RemoveAt(i);
                        Handled = true;
                        break;
                    }
                }
                if (!Handled)
                {
                    GameObjects.Add(new ObjectClass(Content, p * TileClass.TileSize));
                }
            }

            // A fresh press of any key from 1 to 6 toggles a pickup at the cell. An existing one
            // whose tile-sized box contains the point is removed; otherwise a new one is added.
            if (Kb.IsKeyDown(Keys.D2) & LastKb.IsKeyUp(Keys.D2) || Kb.IsKeyDown(Keys.D1) & LastKb.IsKeyUp(Keys.D1) || Kb.IsKeyDown(Keys.D3) & LastKb.IsKeyUp(Keys.D3)
                || Kb.IsKeyDown(Keys.D4) & LastKb.IsKeyUp(Keys.D4) || Kb.IsKeyDown(Keys.D5) & LastKb.IsKeyUp(Keys.D5) || Kb.IsKeyDown(Keys.D6) & LastKb.IsKeyUp(Keys.D6))
            {
                Vector2 p = GameMouse.Editor_Pos / TileClass.TileSize;
                p += GridOffset / TileClass.TileSize;
                p.X -= 1.6f;
                p.X = (int)p.X;

                p.Y = (int)p.Y;

                bool Handled = false;
                for (int i = 0; i < GameUpgades.Count; i++)
                {
                    if (new Rectangle((int)GameUpgades[i].Pos.X, (int)GameUpgades[i].Pos.Y, TileClass.TileSize, TileClass.TileSize).Contains(new Point((int)(p.X * TileClass.TileSize), (int)(p.Y * TileClass.TileSize))))
                    {
                        GameUpgades.RemoveAt(i);
                        Handled = true;
                        break;
                    }
                }
                if (!Handled)
                {
                    // The type comes from the keys held now, the highest winning: 6 gives type 5,
                    // 5 gives 4, 4 gives 3, 3 gives 2 and 1 gives 1. Key 2 alone falls through to
                    // type 0, because key 1 is up.
                    if (Kb.IsKeyDown(Keys.D6))
                        GameUpgades.Add(new UpgradeClass(p * TileClass.TileSize, 5));
                    else if (Kb.IsKeyDown(Keys.D5))
                        GameUpgades.Add(new UpgradeClass(p * TileClass.TileSize, 4));
                    else if (Kb.IsKeyDown(Keys.D4))
                        GameUpgades.Add(new UpgradeClass(p * TileClass.TileSize, 3));
                    else if (Kb.IsKeyDown(Keys.D3))
                        GameUpgades.Add(new UpgradeClass(p * TileClass.TileSize, 2));
                    else if (Kb.IsKeyUp(Keys.D1))
                        GameUpgades.Add(new UpgradeClass(p * TileClass.TileSize, 0));
                    else
                        GameUpgades.Add(new UpgradeClass(p * TileClass.TileSize, 1));
                }
            }

            if (GameMouse.ClickedL && Kb.IsKeyDown(Keys.LeftControl))
            {
                Vector2 p = GameMouse.Editor_Pos / TileClass.TileSize;
                p += GridOffset / TileClass.TileSize;
                p.X -= 1.6f;
                p.X = (int)p.X;

                p.Y = (int)p.Y;

                // Ctrl+left click steps the Id of any backdrop at exactly this cell's position.
                // Those that pass 3 are queued and removed after the scan, so the list is not
                // changed while it is being walked. A click on an empty cell adds a backdrop with
                // Id 0.
                Queue<int> RemoveItems = new Queue<int>();

                bool Handled = false;
                for (int i = 0; i < GameBackdrops.Count; i++)
                {
                    if (GameBackdrops[i].Pos == p * TileClass.TileSize)
                    {
                        Handled = true;
                        GameBackdrops[i].Id++;
                        if (GameBackdrops[i].Id > 3)
                        {
                            RemoveItems.Enqueue(i);
                        }
                    }
                }

                while (RemoveItems.Count > 0)
                {
                    GameBackdrops.RemoveAt(RemoveItems.Dequeue());
                }

                if (!Handled)
                {
                    GameBackdrops.Add(new BackgroundClass(p * TileClass.TileSize, 0));
                }
            }

            // A plain left drag paints. Cells in the frame (column 0, the last column, row 0 and
            // the bottom four rows) are refused, so the border built in LoadContent stays intact.
            if (GameMouse.HoldL && Kb.IsKeyUp(Keys.LeftControl))
            {
                Vector2 p = GameMouse.Editor_Pos / TileClass.TileSize;
                p += GridOffset / TileClass.TileSize;
                p.X -= 1.6f;
                p.X = (int)p.X;

                p.Y = (int)p.Y;

                if (p.X > 0 && p.X < TileClass.HorTiles - 1 && p.Y > 0 && p.Y < TileClass.VerTiles - 4)
                {
                    // Brush 8 erases: the cell becomes type 0 and is disabled.
                    if (Editor_Current_Tile != 8)
                    {
                        Tiles[(int)p.X, (int)p.Y].ChangeTexture((byte)Editor_Current_Tile, TileTextures);
                    }
                    else
                    {
                        Tiles[(int)p.X, (int)p.Y].Type = 0;
                        Tiles[(int)p.X, (int)p.Y].Enabled = false;
                    }
                }
            }

            // The first row to update is the one 1280 pixels above the camera, clamped to
            // 0..VerTiles-10. Every row from there to the bottom of the grid is then updated each
            // frame.
            PerformanceIncressTop = (int)((Camera.Y - 1280) / TileClass.TileSize);
            if (PerformanceIncressTop < 0)
                PerformanceIncressTop = 0;
            if (PerformanceIncressTop > TileClass.VerTiles - 10)
                PerformanceIncressTop = TileClass.VerTiles - 10;

            //move up and down
            for (int x = 0; x < TileClass.HorTiles; x++)
            {
                for (int y = PerformanceIncressTop; y < TileClass.VerTiles; y++)
                {
                    // The loop counters are passed by ref together with the grid, so anything
                    // TileClass.Update does to x or y changes this iteration.
                    Tiles[x, y].Update(dt, ref x, ref y, ref Tiles);
                }
            }

            // B moves the spawn to the mouse's tile, snapped to whole tiles but without the grid
            // offset and shift used for painting.
            if (Kb.IsKeyDown(Keys.B))
            {
                Editor_Start = GameMouse.Editor_Pos / TileClass.TileSize;

                Editor_Start.X = ((int)Editor_Start.X) * TileClass.TileSize;
                Editor_Start.Y = ((int)Editor_Start.Y) * TileClass.TileSize;
            }



            if (Kb.IsKeyDown(Keys.Up))
            {
                Camera.Y -= 100;
            }
            if (Kb.IsKeyDown(Keys.Down))
            {
                Camera.Y += 100;
            }

            //testing
            if (Kb.IsKeyDown(Keys.T) || Pad.Buttons.Back == ButtonState.Pressed)
            {
                // T or the pad's Back button starts a test climb from Editor_Start. The camera is
                // saved first, so returning to the title from that run can restore the editor
                // view.
                Game_Mode = true;
                Editor_Pos = Camera;
                Arm.Reset();
                Player.Set(Editor_Start);
                for (int i = 0; i < GameTurrets.Count; i++)
                {
                    GameTurrets[i].Actiavated = true;
                }
                Lava.Reset();
            }

            if (Kb.IsKeyDown(Keys.LeftControl))
            {
                // Ctrl+S and Ctrl+L save or load the level, but only when a storage device is
                // ready and connected.
                if (Kb.IsKeyDown(Keys.S) && LastKb.IsKeyUp(Keys.S))
                {
                    //save
                    if (StorageDeviceHandler.GotDevice == 2 && StorageDeviceHandler.MainDevice.IsConnected)
                        FileData.Save(ref Tiles, ref GameObjects, ref GameTurrets, ref GameUpgades, ref GameBackdrops);
                }
                if (Kb.IsKeyDown(Keys.L) && LastKb.IsKeyUp(Keys.L))
                {
                    //load
                    if (StorageDeviceHandler.GotDevice == 2 && StorageDeviceHandler.MainDevice.IsConnected)
                        FileData.Load(ref Tiles, TileTextures, ref GameObjects, Content, this);
                }
            }
        }

        /// <summary>
        /// Draws 50 rows starting at the first active row, each cell as the grid texture with its
        /// tile on top, shifted by GridOffset and the camera.
        /// </summary>
        void EditorDrawTiles()
        {
            for (int x = 0; x < TileClass.HorTiles; x++)
            {
                for (int y = PerformanceIncressTop; y < (PerformanceIncressTop + 50) && y < TileClass.VerTiles; y++)
                {
                    gameBatch.Draw(Editor_Grid, new Vector2(x * TileClass.TileSize, y * TileClass.TileSize) + GridOffset - Camera, Color.White);
                    Tiles[x, y].Draw(ref gameBatch, new Vector2(x, y) * TileClass.TileSize + GridOffset, ref Camera);
                }
            }
        }



        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime)
        {
            //cleaning 
            GraphicsDevice.Clear(Color.CornflowerBlue);
            gameBatch.Begin();

            // On the title screen the camera creeps up one pixel per drawn frame, which scrolls
            // the backdrop.
            if (!Game_Mode && !Editor_Mode && MoveCamUp)
            {
                Camera.Y--;
            }

            // The backdrop is drawn first in every mode, so everything else sits on top of it.
            Backdrops.Draw(ref gameBatch, ref Camera);

            if (Game_Mode)
            {
                // Draw order sets the layering: lava top, tiles, backdrop animations, objects,
                // turrets, player, unused pickups, then the arm. The player is hidden while the
                // arm holds it.
                Lava.DrawTop(ref gameBatch, ref Camera, Color.White);

                GameDrawTiles();

                //drawing animated backdrops
                for (int i = 0; i < GameBackdrops.Count; i++)
                {
                    TextureBackdrops[GameBackdrops[i].Id].Draw(ref gameBatch, GameBackdrops[i].Pos - Camera + new Vector2(40, 0), Color.White);
                }

                for (int i = 0; i < GameObjects.Count; i++)
                {
                    GameObjects[i].Draw(ref gameBatch, ref Camera);
                }
                for (int i = 0; i < GameTurrets.Count; i++)
                {
                    GameTurrets[i].Draw(ref gameBatch, ref Camera);
                }

                if (!Arm.GotPlayer)
                    Player.Draw(ref gameBatch, ref Camera);

                for (int i = 0; i < GameUpgades.Count; i++)
                {
                    if (!GameUpgades[i].used)
                    {
                        gameBatch.Draw(UpgradeTexutre[GameUpgades[i].type], GameUpgades[i].Pos + GridOffset + new Vector2(6, 12) - Camera, Color.White);
                    }
                }

                // The arm is hidden while a practice start is being chosen.
                if (!PraticeModeEditor)
                    Arm.Draw(ref gameBatch, ref Camera);

                // The batch ends before the particle renderer draws, then restarts so the lava
                // body can cover the particles.
                gameBatch.End();

                //-----------------------------------------
                //magic

                EffectRender.RenderEffect(FireBall, ref EffectMatrix);
                EffectRender.RenderEffect(CrumbleEffect, ref EffectMatrix);
                EffectRender.RenderEffect(SmokeEffect, ref EffectMatrix);
                EffectRender.RenderEffect(ExsplostionEffect, ref EffectMatrix);
                EffectRender.RenderEffect(IceEffect, ref EffectMatrix);
                EffectRender.RenderEffect(DisaperEffect, ref EffectMatrix);
                EffectRender.RenderEffect(BrickExspode, ref EffectMatrix);
                EffectRender.RenderEffect(BrokenEffect, ref EffectMatrix);
                EffectRender.RenderEffect(LandEffect, ref EffectMatrix);
                EffectRender.RenderEffect(JumpEffect, ref EffectMatrix);
                // Electricity uses the player-X matrix instead of the camera matrix.
                EffectRender.RenderEffect(Electricity, ref FullEffectMatrix);
                // During practice setup the lava is drawn at 60% opacity, so the chosen start
                // marker and the tiles beneath the lava stay visible.
                gameBatch.Begin();

                //drawing lava on top of particals
                if(PraticeModeEditor)
                    Lava.Draw(ref gameBatch, ref Camera, Color.White * 0.6f);
                else
                    Lava.Draw(ref gameBatch, ref Camera, Color.White);
  
                gameBatch.End();
                //----------------------------------------
            }
            else if (Editor_Mode)
            {
                EditorDrawTiles();
                for (int i = 0; i < GameBackdrops.Count; i++)
                {
                    TextureBackdrops[GameBackdrops[i].Id].Draw(ref gameBatch, GameBackdrops[i].Pos - Camera + new Vector2(40, 0), Color.White);
                }
                for (int i = 0; i < GameObjects.Count; i++)
                {
                    GameObjects[i].Draw(ref gameBatch, ref Camera);
                }
                for (int i = 0; i < GameTurrets.Count; i++)
                {
                    GameTurrets[i].Draw(ref gameBatch, ref Camera);
                }
                for (int i = 0; i < GameUpgades.Count; i++)
                {
                    if (!GameUpgades[i].used)
                    {
                        gameBatch.Draw(UpgradeTexutre[GameUpgades[i].type], GameUpgades[i].Pos + GridOffset + new Vector2(6, 12) - Camera, Color.White);
                    }
                }
                gameBatch.End();
            }
            else
            {
                gameBatch.End();
                Menu.Draw(ref gameBatch, (float)gameTime.ElapsedGameTime.TotalMilliseconds);
                gameBatch.End();
            }

            // While paused the bubbles still animate here, because Update stops all particle
            // updates during the menu.
            if (InGameMenu)
            {
                BublbesEffect.Update((float)gameTime.ElapsedGameTime.TotalSeconds);
            }

            // The bubbles render after the world batches, so they appear over the lava.
            if (Game_Mode)
                EffectRender.RenderEffect(BublbesEffect, ref EffectMatrix);

            if (!CompleatedGame)
            {
                if (!Game_Mode)
                {
                    if (Editor_Mode)
                    {
                        DrawEditorGui();
                    }
                }
                else
                {
                    DrawGameGui((float)gameTime.ElapsedGameTime.TotalMilliseconds);
                }

                // Rebuilt after everything is drawn. This is not done while the credits show,
                // where DrawCompleatedGame uses EffectMatrix as its scroll transform.
                EffectMatrix = Matrix.CreateTranslation(new Vector3(Camera.X, -Camera.Y, 0));
                FullEffectMatrix = Matrix.CreateTranslation(new Vector3(Player.Pos.X, 0, 0));
            }
            else
            {
                DrawCompleatedGame((float)gameTime.ElapsedGameTime.TotalMilliseconds);
            }

            guiBatch.Begin();

            if (Game_Mode)
            {
                if (!InGameMenu)
                {
                    // Score is (49760 - highest Y) + CurrentScore and Height is 49760 - highest Y.
                    // For example, a highest Y of 47760 with a 300 bonus shows Height 2000 and
                    // Score 2300. Each string is right-aligned by its measured width, with a black
                    // copy 3 pixels down and right as a shadow.
                    if (CurrentHighestPoint != float.PositiveInfinity)
                    {
                        guiBatch.DrawString(GameFont, "Score: " + ((49760 - (int)CurrentHighestPoint) + CurrentScore).ToString(), new Vector2(1203 - GameFont.MeasureString("Score: " + ((49760 - (int)CurrentHighestPoint) + CurrentScore).ToString()).X, 43), Color.Black);
                        guiBatch.DrawString(GameFont, "Score: " + ((49760 - (int)CurrentHighestPoint) + CurrentScore).ToString(), new Vector2(1200 - GameFont.MeasureString("Score: " + ((49760 - (int)CurrentHighestPoint) + CurrentScore).ToString()).X, 40), Color.White);

                        guiBatch.DrawString(GameFont, "Height: " + (49760 - (int)CurrentHighestPoint).ToString(), new Vector2(1203 - GameFont.MeasureString("Height: " + (49760 - (int)CurrentHighestPoint).ToString()).X, 543), Color.Black);
                        guiBatch.DrawString(GameFont, "Height: " + (49760 - (int)CurrentHighestPoint).ToString(), new Vector2(1200 - GameFont.MeasureString("Height: " + (49760 - (int)CurrentHighestPoint).ToString()).X, 540), Color.White);
                    }

                    //draw Attempts
                    guiBatch.DrawString(GameFont, "Attempt: " + Attempts.ToString(), new Vector2(1203 - GameFont.MeasureString("Attempt: " + Attempts.ToString()).X, 603), Color.Black);
                    guiBatch.DrawString(GameFont, "Attempt: " + Attempts.ToString(), new Vector2(1200 - GameFont.MeasureString("Attempt: " + Attempts.ToString()).X, 600), Color.White);
                }
            }
            if (!Game_Mode)
            {
                if (Editor_Mode)
                {
                    // The editor shows the camera's position in rows.
                    guiBatch.DrawString(GameFont, (Camera.Y / TileClass.TileSize).ToString(), new Vector2(50, 50), Color.White);
                }
            }

            if (PraticeModeEditor)
            {
                // During practice setup the chosen start cell is printed in the corner.
                guiBatch.DrawString(GameFont, PraticeStartPos.ToString(), new Vector2(1100, 50), Color.White);
            }

            //drawing transistions
            GameTransistions.Draw(guiBatch);


            guiBatch.End();

            base.Draw(gameTime);
        }

        /// <summary>
        /// Shows the current brush in the top-left corner (the grid texture for the eraser) and the
        /// mouse's world position.
        /// </summary>
        public void DrawEditorGui()
        {
            guiBatch.Begin();
            if (Editor_Current_Tile != 8)
                guiBatch.Draw(TileTextures[Editor_Current_Tile], new Vector2(10, 10), new Rectangle(0, 0, TileClass.TileSize, TileClass.TileSize), Color.White);
            else
                guiBatch.Draw(Editor_Grid, new Vector2(10, 10), new Rectangle(0, 0, TileClass.TileSize, TileClass.TileSize), Color.White);

            guiBatch.DrawString(GameFont, GameMouse.Editor_Pos.ToString(), new Vector2(1000, 600), Color.White);
            guiBatch.End();
        }

        //compleated game
        public void SetCompeateGame()
        {
            // Entering the credits restarts the timer and fades to white over 2000 ms. From the
            // next frame Update sends every frame to UpdateCompleatedGame instead of the game.
            CompleatedGame = true;
            CompleateGameTimer = 0;
            GameTransistions.FadeTo(Color.White, 2000);
        }

        /// <summary>
        /// Leaves the credits, fading back in from white over 2000 ms.
        /// </summary>
        public void ClearCompleatedGame()
        {
            CompleatedGame = false;
            CompleateGameTimer = 0;
            GameTransistions.FadeFrom(Color.White, 2000);
            // Back on the pause menu, which keeps the top-of-tower check in UpdateGame from firing
            // again until the player chooses, and whose Main Menu entry records the climb.
            InGameMenu = true;
            CurrentOpt = 1;
        }

        /// <summary>
        /// Once the timer passes 2500 ms it is set to NegativeInfinity, which adding dt cannot
        /// change. The switch therefore happens only once, and the negative timer tells
        /// DrawCompleatedGame to show the credits.
        /// </summary>
        public void UpdateCompleatedGame(float dt)
        {
            CompleateGameTimer += dt;

            // The credit scroll restarts from zero, and the white screen fades in over 1000 ms.
            if (CompleateGameTimer > 2500)
            {
                CompleateGameScrole = 0;
                GameTransistions.FadeFrom(Color.White, 1000);
                CompleateGameTimer = float.NegativeInfinity;
            }

            if (CompleateGameTimer < 10000)
            {
                // Enter held before the credits start restarts the fade in, and Enter during the
                // credits leaves them.
                if (Kb.IsKeyDown(Keys.Enter))
                {
                    if (CompleateGameTimer < 0)
                        ClearCompleatedGame();
                    else
                        GameTransistions.FadeFrom(Color.White, 1000);
                }
            }
        }

        /// <summary>
        /// Draws the credits on white, moved by CompleateGameScrole through EffectMatrix. Nothing
        /// is drawn until UpdateCompleatedGame has made the timer negative.
        /// </summary>
        public void DrawCompleatedGame(float dt)
        {
            if (CompleateGameTimer < 0)
            {
                GraphicsDevice.Clear(Color.White);

                EffectMatrix = Matrix.CreateTranslation(new Vector3(0, CompleateGameScrole, 0));
                gameBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, EffectMatrix);

                gameBatch.DrawString(LargeGameFont, "Congratulations", new Vector2(400, 200), Color.Black);

                gameBatch.DrawString(LargeGameFont, "Credits", new Vector2(150, 500), Color.Black, 0, Vector2.Zero, 0.8f, SpriteEffects.None, 0);
                gameBatch.DrawString(LargeGameFont, "Consept", new Vector2(150, 600), Color.Black, 0, Vector2.Zero, 0.7f, SpriteEffects.None, 0);

                gameBatch.DrawString(GameFont, "Lanvevio", new Vector2(150, 680), Color.Black);


                gameBatch.DrawString(LargeGameFont, "Programmer", new Vector2(150, 800), Color.Black, 0, Vector2.Zero, 0.7f, SpriteEffects.None, 0);
                gameBatch.DrawString(GameFont, "Lanvevio", new Vector2(150, 880), Color.Black);

                gameBatch.DrawString(LargeGameFont, "Art", new Vector2(150, 1000), Color.Black, 0, Vector2.Zero, 0.7f, SpriteEffects.None, 0);
                gameBatch.DrawString(GameFont, "Alex Painter", new Vector2(150, 1080), Color.Black);


                gameBatch.DrawString(LargeGameFont, "Music & Sound Effects", new Vector2(150, 1200), Color.Black, 0, Vector2.Zero, 0.7f, SpriteEffects.None, 0);
                gameBatch.DrawString(GameFont, "??????????????", new Vector2(150, 1280), Color.Black);


                gameBatch.DrawString(LargeGameFont, "Game Testers", new Vector2(150, 1400), Color.Black, 0, Vector2.Zero, 0.7f, SpriteEffects.None, 0);
                gameBatch.DrawString(GameFont, "Jordan Tester", new Vector2(150, 1480), Color.Black);

                // The offset falls by dt/16.6 each frame, about one pixel per 16.6 ms; for
                // example, a 33.2 ms frame moves the text up 2 pixels.
                CompleateGameScrole -= dt / 16.6f;

                gameBatch.End();
            }
        }
        /// <summary>
        /// One frame of a climb or of practice setup. When paused, only the menu runs. Otherwise it
        /// picks the tile rows in play, then runs either practice setup or the climb: countdown,
        /// tutorials, height record, tiles, player and arm, pickups, objects, turrets, camera,
        /// pause key, lava, lava damage and death. The final camera clamp is skipped on frames that
        /// return early.
        /// </summary>
        public void UpdateGame(float dt)
        {
            if (InGameMenu)
            {
                // While paused the clock tick pauses, and bubbles keep spawning at mid-screen
                // behind the menu.
                UpdateInGameMenu();
                Audio_Effect_Clock_Tick.Pause();
                BublbesEffect.Trigger(new Vector2(640, 450));
            }
            else
            {
                //fixing bench marking
                PerformanceIncressTop = (int)((Camera.Y - 1280) / TileClass.TileSize);
                if (PerformanceIncressTop < 0)
                    PerformanceIncressTop = 0;
                if (PerformanceIncressTop > TileClass.VerTiles - 10)
                    PerformanceIncressTop = TileClass.VerTiles - 10;

                PerformanceIncressBottom = (int)((Lava.Height + 400) / TileClass.TileSize);

                if (!PraticeModeEditor)
                {
                    //catpon side screen
                    if (GetReadyCountDown > 0)
                    {
                        // Until the countdown ends the camera stays on the player and nothing else
                        // moves. Returning here skips the rest of the frame.
                        Camera.X = 0;
                        Camera.Y = Player.Pos.Y - 300;
                        GetReadyCountDown -= dt;
                        return;
                    }
                    else
                    {
                        // Below zero the countdown keeps falling to -200 only to fade out Go!;
                        // play is already running by then.
                        if (GetReadyCountDown > -200)
                        {
                            GetReadyCountDown -= dt;
                        }
                    }

                    //tutorial
                    if (ShowTutorial)
                    {
                        // Tutorial triggers are fixed 50- or 60-pixel boxes at spots in the lower
                        // tower, tested against the player's top-left point. The first box that
                        // contains it decides, and its panel shows only if CurrentTutorial is
                        // below that panel's number.
                        Point p = new Point((int)Player.Pos.X, (int)Player.Pos.Y);
                        if (new Rectangle(100, 49750, 50, 50).Contains(p))
                        {
                            if (CurrentTutorial < 1)
                            {
                                CurrentTutorial = 1;
                                ShowingTutorial = true;
                            }
                        }
                        else if (new Rectangle(350, 49750, 50, 50).Contains(p) || new Rectangle(350, 49700, 50, 50).Contains(p))
                        {
                            if (CurrentTutorial <= 1)
                            {
                                CurrentTutorial = 2;
                                ShowingTutorial = true;
                            }
                        }
                        else if (new Rectangle(45, 48850, 50, 50).Contains(p))
                        {
                            if (CurrentTutorial <= 2)
                            {
                                CurrentTutorial = 3;
                                ShowingTutorial = true;
                            }
                        }
                        else if (new Rectangle(45 + (TileClass.TileSize * 20), 48850 - (TileClass.TileSize * 16), 60, 50).Contains(p))
                        {
                            if (CurrentTutorial <= 3)
                            {
                                CurrentTutorial = 4;
                                ShowingTutorial = true;
                            }
                        }
                        else if (new Rectangle(45 + (TileClass.TileSize * 17), 48850 - (TileClass.TileSize * 21), 60, 50).Contains(p))
                        {
                            if (CurrentTutorial <= 4)
                            {
                                CurrentTutorial = 5;
                                ShowingTutorial = true;
                            }
                        }
                        else if (new Rectangle(845, 46300, 60, 50).Contains(p))
                        {
                            if (CurrentTutorial <= 6)
                            {
                                CurrentTutorial = 7;
                                ShowingTutorial = true;
                            }
                        }
                        else if (new Rectangle(845, 47800, 60, 50).Contains(p) && CurrentTutorial <= 5)
                        {
                            CurrentTutorial = 6;
                            ShowingTutorial = true;
                        }
                    }

                    if (ShowingTutorial)
                    {
                        // While a panel is up, the move sound is stopped and the frame returns
                        // early, freezing the climb until Enter or a fresh A press.
                        Player.MoveSound.Stop();
                        if (Kb.IsKeyDown(Keys.Enter) || (Pad.Buttons.A == ButtonState.Pressed && LastPad.Buttons.A == ButtonState.Released))
                        {
                            ShowingTutorial = false;
                            Menu.MenuSelect.Play();
                            // The dismissing press is copied into last frame's state here as well.
                            LastKb = Kb;
                            LastPad = Pad;
                        }
                        return;
                    }

                    if (!PraticeMode)
                    {
                        // A smaller Y is higher, so the record only ever moves upward. Practice
                        // runs leave it and the top-of-tower check alone.
                        if (Player.Pos.Y < CurrentHighestPoint)
                        {
                            CurrentHighestPoint = Player.Pos.Y;
                        }
                        // Row 0 is the frame, so a player in row 1 has reached the top of the tower.
                        if (Player.Pos.Y < TileClass.TileSize * 2)
                            SetCompeateGame();
                    }

                    if (SlowDownTimeRemaining > 0)
                    {
                        // In slowed time the tiles advance at 0.3 of dt and the clock tick loops.
                        // Otherwise the tick is paused and the tiles get the full dt.
                        if (Audio_Effect_Clock_Tick.State != SoundState.Playing)
                            Audio_Effect_Clock_Tick.Play();

                        for (int x = 0; x < TileClass.HorTiles; x++)
                        {
                            for (int y = PerformanceIncressTop; y < TileClass.VerTiles && y < PerformanceIncressBottom; y++)
                            {
                                Tiles[x, y].Update(dt * 0.3f, ref x, ref y, ref Tiles);

                                // A type 8 tile whose top plus 20 pixels lies below the lava
                                // surface is flagged to blow up.
                                if (Tiles[x, y].Type == 8)
                                {
                                    if ((y * TileClass.TileSize + 20) > Lava.Height)
                                    {
                                        Tiles[x, y].BlowUp = true;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        if (Audio_Effect_Clock_Tick.State == SoundState.Playing)
                            Audio_Effect_Clock_Tick.Pause();

                        for (int x = 0; x < TileClass.HorTiles; x++)
                        {
                            for (int y = PerformanceIncressTop; y < TileClass.VerTiles && y < PerformanceIncressBottom; y++)
                            {
                                Tiles[x, y].Update(dt, ref x, ref y, ref Tiles);

                                if (Tiles[x, y].Type == 8)
                                {
                                    if ((y * TileClass.TileSize + 20) > Lava.Height)
                                    {
                                        Tiles[x, y].BlowUp = true;
                                    }
                                }
                            }
                        }
                    }

                    if (SlowDownTimeRemaining > 0)
                    {
                        float NewDtt = dt * 1.2f; //slower but has the ability to go faster to make up for the lost movement
                        Player.Update(ref NewDtt, ref Tiles, ref GameObjects);
                        // The arm receives the player-scaled dt by ref and 0.3 of real dt as its
                        // last argument.
                        Arm.Update(ref Player.Pos, ref NewDtt, ref Camera, ref Lava.Height, dt * 0.3f);
                    }
                    else
                    {
                        Player.Update(ref dt, ref Tiles, ref GameObjects);
                        Arm.Update(ref Player.Pos, ref dt, ref Camera, ref Lava.Height, dt);
                    }

                    // Lava speed doubles while the arm carries the player, or once the player is
                    // above Y 29500.
                    if (Arm.GotPlayer || Player.Pos.Y < 29500)
                    {
                        Lava.SpeedModifyer = 2;
                    }
                    else
                    {
                        Lava.SpeedModifyer = 1;
                    }

                    if (SlowDownTimeRemaining > 0)
                    {
                        // Slowed time is counted down in real milliseconds, not scaled ones.
                        SlowDownTimeRemaining -= dt;
                    }

                    //upgrades
                    for (int i = 0; i < GameUpgades.Count; i++)
                    {
                        if (!GameUpgades[i].used)
                        {
                            // A pickup's box is 38x38, inset by (6, 12) in its cell, and is tested
                            // against a 40x40 box at the player's position. Each pickup triggers
                            // once until a reset clears used.
                            if (new Rectangle((int)GameUpgades[i].Pos.X + 6, (int)GameUpgades[i].Pos.Y + 12, 38, 38).Intersects(new Rectangle((int)Player.Pos.X, (int)Player.Pos.Y, 40, 40)))
                            {
                                GameUpgades[i].used = true;
                                if (GameUpgades[i].type == 5)
                                {
                                    //checkpoint
                                    Player.AddCheckPoint(GameUpgades[i].Pos);

                                }
                                else if (GameUpgades[i].type == 2)
                                {
                                    //time shift
                                    Player.TimeBombs += 1;
                                    TimeBombPickUP.Play();
                                    // Starting the pulse value above 0.1 makes DrawGameGui wrap it
                                    // to -0.1 on its first frame, so each pulse begins from the
                                    // same point.
                                    TimerTimeIcon = 0.4f;
                                    TotalTimerTime = 0;
                                    AnimateTimeIcon = true;
                                    CurrentScore += 50;
                                }
                                else if (GameUpgades[i].type == 0)
                                {
                                    //helth
                                    Player.Helth += 50;
                                    // Health rises by 50 and the maximum by 5, then health is
                                    // capped at the new maximum. For example, 80 of 100 becomes
                                    // 130, which is capped to 105.
                                    Player.MaxHelth += 5;
                                    if (Player.Helth > Player.MaxHelth)
                                        Player.Helth = Player.MaxHelth;
                                    Player.PowerUpHealth.Play();
                                    CurrentScore += 100;
                                }
                                else if (GameUpgades[i].type == 3)
                                {
                                    // A life records this pickup's position with the player and
                                    // starts the life icon pulse.
                                    Player.AddLife(GameUpgades[i].Pos);
                                    LifePickUp.Play();
                                    TotalTimerLife = 0;
                                    TimerLifeIcon = 0.4f;
                                    AnimateLifeIcon = true;
                                    CurrentScore += 1000;
                                }
                                else if (GameUpgades[i].type == 4)
                                {
                                    // Type 4 only plays a sound and adds 30 points here.
                                    Player.PowerUpEnergy.Play();
                                    CurrentScore += 30;
                                }
                                else
                                {
                                    // Type 1, and any other code not handled above, lands here.
                                    // The first pickup grants 5 max energy and later ones 3 more
                                    // each, and energy is refilled to the maximum.
                                    if (Player.MaxEnergy == 0)
                                    {
                                        Player.MaxEnergy = 5;
                                    }
                                    else
                                    {
                                        Player.MaxEnergy += 3;
                                    }
                                    Player.Energy = Player.MaxEnergy;
                                    Player.PowerUpEnergy.Play();
                                    CurrentScore += 30;
                                }

                            }
                        }
                    }

                    // Objects are updated with the full dt, even in slowed time.
                    for (int i = 0; i < GameObjects.Count; i++)
                    {
                        GameObjects[i].Update(ref dt, ref Tiles);
                    }

                    //updating turrets
                    if (SlowDownTimeRemaining > 0)
                    {
                        // Turrets update only while they are 0 to 740 pixels below the camera's
                        // top edge, which is about one 720-pixel screen, and at 0.3 of dt in
                        // slowed time.
                        float NewDtt = dt * 0.3f;
                        for (int i = 0; i < GameTurrets.Count; i++)
                        {
                            if (GameTurrets[i].Pos.Y - Camera.Y > 0 && GameTurrets[i].Pos.Y - Camera.Y < 740)
                            {
                                GameTurrets[i].Update(ref NewDtt);
                            }
                        }
                    }
                    else
                    {
                        for (int i = 0; i < GameTurrets.Count; i++)
                        {
                            if (GameTurrets[i].Pos.Y - Camera.Y > 0 && GameTurrets[i].Pos.Y - Camera.Y < 740)
                            {
                                GameTurrets[i].Update(ref dt);
                            }
                        }
                    }


                    Camera.X = 0;
                    if (!Arm.GotPlayer)
                    {
                        // The camera keeps the player 300 pixels below its top edge. While shake
                        // time remains, a random offset from Gloables.RandomNumber scaled by the
                        // strength is added on both axes. The clamp stops it from scrolling below
                        // Y 49250.
                        Camera.Y = (Player.Pos.Y - 300);

                        if (CameraShakeTime > 0)
                        {
                            CameraShake = new Vector2((float)Gloables.RandomNumber.NextDouble() * CamerShakeStrenth, (float)Gloables.RandomNumber.NextDouble() * CamerShakeStrenth);
                            Camera += CameraShake;
                            CameraShakeTime -= dt;
                        }

                        if (Camera.Y > 49250)
                            Camera.Y = 49250;
                    }

                    if (Kb.IsKeyDown(Keys.U))
                    {
                        // U puts the lava surface 200 pixels below the player.
                        Lava.Height = Player.Pos.Y + 200;
                    }

                    if (Kb.IsKeyDown(Keys.Escape) || Pad.Buttons.Start == ButtonState.Pressed)
                    {
                        // Escape or Start opens the pause menu with Resume selected and pauses the
                        // music.
                        InGameMenu = true;
                        CurrentOpt = 1;
                        GameMusic.Pause();
                    }

                    if (SlowDownTimeRemaining > 0)
                    {
                        // In slowed time the lava runs at half of dt.
                        float NewDt = dt * 0.5f;
                        Lava.Update(ref NewDt);
                    }
                    else
                    {
                        Lava.Update(ref dt);
                    }

                    // Bubbles spawn at x 640, 400 pixels below the lava surface.
                    BublbesEffect.Trigger(new Vector2(640, Lava.Height + 400));

                    // Damage is counted per frame, not per millisecond. It is 1 once the player's
                    // bottom edge (Y+40) passes the surface, and a further 4 once the top does, so
                    // a sunk player loses 5 a frame.
                    if (Player.Pos.Y + 40 > Lava.Height)
                    {
                        Player.Helth -= 1;
                    }

                    if (Player.Pos.Y > Lava.Height)
                    {
                        Player.Helth -= 4;
                    }

                    //helth
                    if (Player.Helth < 0)
                    {
                        // Death happens only once health goes below zero. With lives left the
                        // player respawns through Die. With none the run is over, and the pause
                        // menu opens on entry 2, because a game-over screen has no Resume.
                        if (!PraticeMode)
                        {
                            if (Player.Lives != 0)
                            {
                                Player.Die();
                            }
                            else
                            {
                                GameOver = true;
                                InGameMenu = true;
                                CurrentOpt = 2;
                            }
                        }
                        else
                        {
                            // A practice death returns to setup. The world is restored as in
                            // SetPraticeMode, and the lava ends back at PraticeLavaheight.
                            PraticeModeEditor = true;
                            Lava.Height = PraticeStartPos.Y + 48950;

                            Arm.Reset();

                            for (int x = 0; x < TileClass.HorTiles; x++)
                            {
                                for (int y = 0; y < TileClass.VerTiles; y++)
                                {
                                    // This is the same tile reset used elsewhere: types 2 and 4
                                    // are enabled again, 3 and 4 rewind their sprites, and type 8
                                    // is re-armed with BlowUp cleared and a fuse of 40.
                                    if (Tiles[x, y].Type == 2 || Tiles[x, y].Type == 4)
                                    {
                                        if (Tiles[x, y].Type == 4)
                                            Tiles[x, y].Sprite.Reset(false);

                                        Tiles[x, y].Enabled = true;
                                    }
                                    if (Tiles[x, y].Type == 3)
                                    {
                                        Tiles[x, y].Sprite.Reset(false);
                                        Tiles[x, y].Enabled = true;
                                    }
                                    if (Tiles[x, y].Type == 8)
                                    {
                                        Tiles[x, y].Enabled = true;
                                        Tiles[x, y].BlowUp = false;
                                        Tiles[x, y].TimeTillExsplode = 40;
                                    }
                                }
                            }
                            // Every pickup becomes available again, and every object returns to
                            // its start at rest.
                            for (int i = 0; i < GameUpgades.Count; i++)
                            {
                                GameUpgades[i].used = false;
                            }

                            //gameobjects
                            for (int i = 0; i < GameObjects.Count; i++)
                            {
                                GameObjects[i].Pos = GameObjects[i].StartPos;
                                GameObjects[i].Vel = Vector2.Zero;
                            }

                            SlowDownTimeRemaining = 0;

                            // This sets the lava back to the height saved when the practice run
                            // began.
                            if (PraticeMode)
                            {
                                PraticeModeEditor = true;
                                Lava.Height = PraticeLavaheight;
                            }
                            else
                            {
                                Lava.Reset();
                                CurrentHighestPoint = float.PositiveInfinity;
                                CurrentScore = 0;
                                Game_Mode = false;

                                if (Editor_Mode)
                                {
                                    Camera = Editor_Pos;
                                }

                                GameTransistions.FadeFrom(Color.Black, 1000);
                                Menu.LockedOut = false;
                                Menu.LockOutTimer = 0;
                            }
                        }
                    }
                }
                else
                {
                    // Practice setup: the Up and Down keys move the lava 10 pixels a frame while
                    // held.
                    if (Kb.IsKeyDown(Keys.Down))
                    {
                        Lava.Height += 10;
                    }
                    if (Kb.IsKeyDown(Keys.Up))
                    {
                        Lava.Height -= 10;
                    }

                    // The right stick moves the lava by 10 times its deflection once it is past
                    // 0.2.
                    if (System.Math.Abs(Pad.ThumbSticks.Right.Y) > 0.2f)
                    {
                        Lava.Height += Pad.ThumbSticks.Right.Y * 10;
                    }

                    // X opens the help image, and the next confirm press closes it.
                    if (Kb.IsKeyDown(Keys.X) || Pad.Buttons.X == ButtonState.Pressed)
                    {
                        HelpMode = true;
                    }

                    // The column moves one per A or D press, or one per frame while the stick is
                    // pushed past 0.2, staying within 0..HorTiles-1.
                    if ((Kb.IsKeyDown(Keys.A) & LastKb.IsKeyUp(Keys.A)) || Pad.ThumbSticks.Left.X < -0.2f)
                    {
                        if (PraticeStartPos.X > 0)
                        {
                            PraticeStartPos.X--;
                        }
                    }

                    if ((Kb.IsKeyDown(Keys.D) & LastKb.IsKeyUp(Keys.D)) || Pad.ThumbSticks.Left.X > 0.2f)
                    {
                        if (PraticeStartPos.X < TileClass.HorTiles - 1)
                        {
                            PraticeStartPos.X++;
                        }
                    }

                    if ((Pad.DPad.Down == ButtonState.Pressed & LastPad.DPad.Down == ButtonState.Released)
                        || (Kb.IsKeyDown(Keys.S) && LastKb.IsKeyUp(Keys.S)))
                    {
                        // S or a fresh D-pad down moves the start one row down, or ten with Shift.
                        // Rows 599 to 747 are jumped over; for example, 598 + 1 = 599 becomes 748.
                        if (PraticeStartPos.Y < TileClass.VerTiles - 1)
                        {
                            // Shift moves ten rows only where ten rows stay inside the tower.
                            if (Kb.IsKeyDown(Keys.LeftShift) && PraticeStartPos.Y + 10 < TileClass.VerTiles)
                            {
                                PraticeStartPos.Y += 9;
                            }

                            PraticeStartPos.Y++;

                            if (PraticeStartPos.Y > 598 && PraticeStartPos.Y < 748)
                                PraticeStartPos.Y = 748;
                        }
                    }

                    if ((Pad.DPad.Up == ButtonState.Pressed & LastPad.DPad.Up == ButtonState.Released)
                        || (Kb.IsKeyDown(Keys.W) && LastKb.IsKeyUp(Keys.W)))
                    {
                        if (PraticeStartPos.Y > 0)
                        {
                            // The start may rise only while it is below the personal best row.
                            // Landing inside 599 to 747 snaps to 598; for example, 748 - 1 = 747
                            // becomes 598.
                            if (PraticeStartPos.Y > PersonalBest / TileClass.TileSize)
                            {
                                // As with S, ten rows only where they stay inside the tower.
                                if (Kb.IsKeyDown(Keys.LeftShift) && PraticeStartPos.Y - 10 >= 0)
                                {
                                    PraticeStartPos.Y -= 9;
                                }

                                PraticeStartPos.Y--;

                                if (PraticeStartPos.Y <= 747 && PraticeStartPos.Y > 598)
                                    PraticeStartPos.Y = 598;
                            }
                        }
                    }

                    // Stick down moves the row by its deflection every frame, so the row can hold
                    // fractions. Tile lookups truncate it.
                    if (Pad.ThumbSticks.Left.Y < -0.2f && PraticeStartPos.Y < TileClass.VerTiles - 1)
                    {
                        PraticeStartPos.Y -= Pad.ThumbSticks.Left.Y;

                        if (PraticeStartPos.Y > 598 && PraticeStartPos.Y < 748)
                            PraticeStartPos.Y = 748;
                    }

                    // The stick, like W, stops at the personal best.
                    if (Pad.ThumbSticks.Left.Y > 0.2f && PraticeStartPos.Y > PersonalBest / TileClass.TileSize)
                    {
                        PraticeStartPos.Y -= Pad.ThumbSticks.Left.Y;

                        if (PraticeStartPos.Y <= 747 && PraticeStartPos.Y > 598)
                            PraticeStartPos.Y = 598;
                    }

                    // A fresh confirm first closes the help image. Otherwise it puts the lava 150
                    // pixels below the top of the start row.
                    if ((Kb.IsKeyDown(Keys.Enter) & LastKb.IsKeyUp(Keys.Enter)) || (Pad.Buttons.A == ButtonState.Pressed & LastPad.Buttons.A == ButtonState.Released))
                    {
                        if (HelpMode)
                            HelpMode = false;
                        else
                            Lava.Height = PraticeStartPos.Y * TileClass.TileSize + 150;
                    }

                    // The camera follows the start row by its distance in rows from the camera's
                    // top row. More than 20 above moves 120 a frame, more than 10 above moves 60,
                    // and 0 or above moves 10. More than 31 below moves 120, more than 21 below
                    // 60, and more than 11 below 10. Rows 1 to 11 hold still; for example, a start
                    // 40 rows down scrolls 120 down each frame.
                    int cam = (int)(PraticeStartPos.Y - (Camera.Y / TileClass.TileSize));
                    if (cam < -20)
                        Camera.Y -= 120;
                    else if (cam < -10)
                        Camera.Y -= 60;
                    else if (cam < 1)
                        Camera.Y -= 10;

                    if (cam > 31)
                        Camera.Y += 120;
                    else if (cam > 21)
                        Camera.Y += 60;
                    else if (cam > 11)
                        Camera.Y += 10;


                    // Escape opens the pause menu from setup, though the music keeps playing.
                    if (Kb.IsKeyDown(Keys.Escape))
                    {
                        InGameMenu = true;
                        CurrentOpt = 1;
                    }

                    // T or Back starts the practice run from the chosen cell. Turrets switch on,
                    // the lava height is saved for the next reset, and pickups below the start are
                    // credited as in GameLoad.
                    if (Kb.IsKeyDown(Keys.T) || Pad.Buttons.Back == ButtonState.Pressed)
                    {
                        PraticeModeEditor = false;
                        GameOver = false;
                        Player.Set(PraticeStartPos * TileClass.TileSize);
                        for (int i = 0; i < GameTurrets.Count; i++)
                        {
                            GameTurrets[i].Actiavated = true;
                        }
                        PraticeLavaheight = Lava.Height;
                        Arm.Reset();

                        for (int i = 0; i < GameUpgades.Count; i++)
                        {
                            if (GameUpgades[i].Pos.Y > PraticeStartPos.Y * TileClass.TileSize)
                            {
                                if (GameUpgades[i].type == 1)
                                {
                                    Player.MaxEnergy += 5;
                                    Player.Energy = Player.MaxEnergy;
                                }
                                else if (GameUpgades[i].type == 0)
                                {
                                    Player.MaxHelth += 10;
                                    Player.Helth = Player.MaxHelth;
                                }
                                else if (GameUpgades[i].type == 2)
                                {
                                    Player.TimeBombs++;
                                }
                            }
                        }
                    }

                }
            }

            // The camera is never allowed below Y 49250.
            if (Camera.Y > 49250)
                Camera.Y = 49250;
        }

        /// <summary>
        /// Draws the rows in play. Column 0 is also drawn one cell further left and the last column
        /// one cell further right, so the frame reaches past the grid. In practice setup it also
        /// marks the chosen cell.
        /// </summary>
        void GameDrawTiles()
        {
            for (int x = 0; x < TileClass.HorTiles; x++)
            {
                for (int y = PerformanceIncressTop; y < TileClass.VerTiles && y < PerformanceIncressBottom; y++)
                {
                    if (x == 0)
                        Tiles[x, y].Draw(ref gameBatch, new Vector2(x - 1, y) * TileClass.TileSize + GridOffset, ref Camera);
                    if (x == TileClass.HorTiles - 1)
                        Tiles[x, y].Draw(ref gameBatch, new Vector2(x + 1, y) * TileClass.TileSize + GridOffset, ref Camera);

                    Tiles[x, y].Draw(ref gameBatch, new Vector2(x, y) * TileClass.TileSize + GridOffset, ref Camera);
                }
            }

            if (PraticeModeEditor)
            {
                // The cell outline is drawn black one pixel down-right first, then white, giving
                // it a shadow.
                gameBatch.Draw(Editor_Grid, PraticeStartPos * TileClass.TileSize - Camera + GridOffset + Vector2.One, Color.Black);
                gameBatch.Draw(Editor_Grid, PraticeStartPos * TileClass.TileSize - Camera + GridOffset, Color.White);

                // The marker shows S only when the cell is empty (type 0) and outside rows 599 to
                // 746; otherwise a red X shows.
                if (Tiles[(int)PraticeStartPos.X, (int)PraticeStartPos.Y].Type == 0)
                {
                    if (PraticeStartPos.Y < 599 || PraticeStartPos.Y > 746)
                    {
                        gameBatch.DrawString(GameFont, "S", PraticeStartPos * TileClass.TileSize - Camera + GridOffset + new Vector2(21, -9), Color.Black);
                        gameBatch.DrawString(GameFont, "S", PraticeStartPos * TileClass.TileSize - Camera + GridOffset + new Vector2(20, -10), Color.White);
                    }
                    else
                    {
                        gameBatch.DrawString(GameFont, "X", PraticeStartPos * TileClass.TileSize - Camera + GridOffset + new Vector2(21, -9), Color.Black);
                        gameBatch.DrawString(GameFont, "X", PraticeStartPos * TileClass.TileSize - Camera + GridOffset + new Vector2(20, -10), Color.Red);
                    }
                }
                else
                {
                    gameBatch.DrawString(GameFont, "X", PraticeStartPos * TileClass.TileSize - Camera + GridOffset + new Vector2(21, -9), Color.Black);
                    gameBatch.DrawString(GameFont, "X", PraticeStartPos * TileClass.TileSize - Camera + GridOffset + new Vector2(20, -10), Color.Red);
                }
            }
        }

        /// <summary>
        /// HUD during a climb: bars, pickup counters, the personal-best line, practice labels,
        /// tutorial panels, countdown text and, when paused, the menu. Everything is drawn in
        /// guiBatch screen space.
        /// </summary>
        void DrawGameGui(float dt)
        {
            guiBatch.Begin();

            guiBatch.Draw(HelthBarOutline, new Vector2(50, 50), Color.White);
            // The bar width is 200 * health / max; for example, 75 of 150 shows 100 pixels.
            guiBatch.Draw(HelthBar, new Vector2(50, 50), new Rectangle(0, 0, (int)(200 * Player.Helth / Player.MaxHelth), 50), Color.White);

            // The energy bar appears only once energy has been gained, which also keeps the
            // division off a zero maximum.
            if (Player.MaxEnergy > 0)
            {
                guiBatch.Draw(HelthBarOutline, new Vector2(50, 110), Color.White);
                guiBatch.Draw(EnergyBar, new Vector2(50, 110), new Rectangle(0, 0, (int)(200 * Player.Energy / Player.MaxEnergy), 50), Color.White);
            }

            if (Player.TimeBombs > 0)
            {
                // While animating, the scale is 1 + |timer|. The timer wraps from above 0.1 to
                // -0.1 and rises by dt/3000, so the icon swings 1.1, 1.0, 1.1 every 600 ms until
                // 6000 ms have passed. An origin of (19,19) with the position also moved by 19
                // puts the top-left at scale 1 exactly where the still icon sits.
                if (AnimateTimeIcon)
                {
                    TotalTimerTime += dt;
                    if (TotalTimerTime > 6000)
                    {
                        AnimateTimeIcon = false;
                    }
                    TimerTimeIcon += dt / 3000;
                    if (TimerTimeIcon > 0.1f)
                    {
                        TimerTimeIcon = -0.1f;
                    }
                    guiBatch.Draw(UpgradeTexutre[2], new Vector2(1050 + 19, 110 + 19), null, Color.White, 0, new Vector2(19, 19), System.Math.Abs(TimerTimeIcon) + 1, SpriteEffects.None, 0);
                    guiBatch.DrawString(GameFont, " X " + Player.TimeBombs.ToString(), new Vector2(1102, 102), Color.Black, 0, Vector2.Zero, 0.8f, SpriteEffects.None, 0);
                    guiBatch.DrawString(GameFont, " X " + Player.TimeBombs.ToString(), new Vector2(1099, 99), Color.White, 0, Vector2.Zero, 0.8f, SpriteEffects.None, 0);
                }
                else
                {
                    guiBatch.Draw(UpgradeTexutre[2], new Vector2(1050, 110), Color.White);
                    guiBatch.DrawString(GameFont, " X " + Player.TimeBombs.ToString(), new Vector2(1102, 102), Color.Black, 0, Vector2.Zero, 0.8f, SpriteEffects.None, 0);
                    guiBatch.DrawString(GameFont, " X " + Player.TimeBombs.ToString(), new Vector2(1099, 99), Color.White, 0, Vector2.Zero, 0.8f, SpriteEffects.None, 0);
                }
            }

            // The lives icon pulses the same way, 50 pixels lower.
            if (Player.Lives > 0)
            {
                if (AnimateLifeIcon)
                {
                    TotalTimerLife += dt;
                    if (TotalTimerLife > 6000)
                    {
                        AnimateLifeIcon = false;
                    }
                    TimerLifeIcon += dt / 3000;
                    if (TimerLifeIcon > 0.1f)
                    {
                        TimerLifeIcon = -0.1f;
                    }
                    guiBatch.Draw(UpgradeTexutre[3], new Vector2(1050 + 19, 160 + 19), null, Color.White, 0, new Vector2(19, 19), System.Math.Abs(TimerLifeIcon) + 1, SpriteEffects.None, 0);
                    guiBatch.DrawString(GameFont, " X " + Player.Lives.ToString(), new Vector2(1102, 152), Color.Black, 0, Vector2.Zero, 0.8f, SpriteEffects.None, 0);
                    guiBatch.DrawString(GameFont, " X " + Player.Lives.ToString(), new Vector2(1099, 149), Color.White, 0, Vector2.Zero, 0.8f, SpriteEffects.None, 0);
                }
                else
                {
                    guiBatch.Draw(UpgradeTexutre[3], new Vector2(1050, 160), Color.White);
                    guiBatch.DrawString(GameFont, " X " + Player.Lives.ToString(), new Vector2(1102, 152), Color.Black, 0, Vector2.Zero, 0.8f, SpriteEffects.None, 0);
                    guiBatch.DrawString(GameFont, " X " + Player.Lives.ToString(), new Vector2(1099, 149), Color.White, 0, Vector2.Zero, 0.8f, SpriteEffects.None, 0);
                }
            }

            //show personal best line
            if (PersonalBest != float.PositiveInfinity)
            {
                // The personal best is a 3-pixel strip across the screen at the best Y relative to
                // the camera, labelled just above it.
                guiBatch.Draw(HeightIndecator, new Rectangle(0, (int)(PersonalBest - Camera.Y), 1280, 3), Color.White);
                guiBatch.DrawString(GameFont, "Personal Best", new Vector2(52, PersonalBest - Camera.Y - 38), Color.Black);
                guiBatch.DrawString(GameFont, "Personal Best", new Vector2(50, PersonalBest - Camera.Y - 40), Color.Orange);
            }

            // Practice shows its title, and during setup a help prompt with the X button. In help
            // mode both are replaced by the how-to image.
            if (PraticeMode)
            {
                if (!HelpMode)
                {
                    guiBatch.DrawString(LargeGameFont, "Pratice Mode", new Vector2(484, 14), Color.Black, 0, Vector2.Zero, 0.8f, SpriteEffects.None, 0);
                    guiBatch.DrawString(LargeGameFont, "Pratice Mode", new Vector2(480, 10), Color.White, 0, Vector2.Zero, 0.8f, SpriteEffects.None, 0);
                    if (PraticeModeEditor)
                    {
                        guiBatch.DrawString(LargeGameFont, "Help?", new Vector2(62, 103), Color.Black, 0, Vector2.Zero, 0.6f, SpriteEffects.None, 0);
                        guiBatch.DrawString(LargeGameFont, "Help?", new Vector2(60, 100), Color.White, 0, Vector2.Zero, 0.6f, SpriteEffects.None, 0);
                        guiBatch.Draw(Texture_Button_X, new Vector2(180, 115), Color.White);
                    }
                }
                else
                {
                    guiBatch.DrawString(LargeGameFont, "How To Use", new Vector2(484, 14), Color.Black, 0, Vector2.Zero, 0.8f, SpriteEffects.None, 0);
                    guiBatch.DrawString(LargeGameFont, "How To Use", new Vector2(480, 10), Color.White, 0, Vector2.Zero, 0.8f, SpriteEffects.None, 0);
                    guiBatch.Draw(texturePratice, new Rectangle(200, 120, 880, 500), Color.White);
                }
            }

            // The panel is chosen by CurrentTutorial. Each line is drawn twice, a black copy
            // offset 2 pixels under a white one.
            if (ShowingTutorial)
            {
                if (CurrentTutorial == 1)
                {
                    guiBatch.Draw(TutorialBg, TutorialPos, Color.White);
                    guiBatch.DrawString(GameFont, "Get as high as you can before the", TutorialPos + new Vector2(102, 52), Color.Black);
                    guiBatch.DrawString(GameFont, "Get as high as you can before the", TutorialPos + new Vector2(100, 50), Color.White);
                    guiBatch.DrawString(GameFont, "lava gets you.", TutorialPos + new Vector2(102, 102), Color.Black);
                    guiBatch.DrawString(GameFont, "lava gets you.", TutorialPos + new Vector2(100, 100), Color.White);
                    guiBatch.DrawString(GameFont, "Move your little robot around using", TutorialPos + new Vector2(102, 202), Color.Black);
                    guiBatch.DrawString(GameFont, "Move your little robot around using", TutorialPos + new Vector2(100, 200), Color.White);
                    guiBatch.Draw(Texture_Left_TumbStick, TutorialPos + new Vector2(200, 270), Color.White);
                    guiBatch.Draw(Texture_D_Pad, TutorialPos + new Vector2(340, 270), Color.White);
                    guiBatch.DrawString(GameFont, "either        or", TutorialPos + new Vector2(102, 262), Color.Black);
                    guiBatch.DrawString(GameFont, "either        or", TutorialPos + new Vector2(100, 260), Color.White);
                }
                else if (CurrentTutorial == 2)
                {
                    guiBatch.Draw(TutorialBg, TutorialPos, Color.White);
                    guiBatch.DrawString(GameFont, "Keep an eye on your health in the", TutorialPos + new Vector2(102, 102), Color.Black);
                    guiBatch.DrawString(GameFont, "Keep an eye on your health in the", TutorialPos + new Vector2(100, 100), Color.White);
                    guiBatch.DrawString(GameFont, "top left corner.", TutorialPos + new Vector2(102, 152), Color.Black);
                    guiBatch.DrawString(GameFont, "top left corner.", TutorialPos + new Vector2(100, 150), Color.White);
                    guiBatch.DrawString(GameFont, "Press        To Jump.", TutorialPos + new Vector2(102, 302), Color.Black);
                    guiBatch.DrawString(GameFont, "Press        To Jump.", TutorialPos + new Vector2(100, 300), Color.White);
                    guiBatch.Draw(Texture_Button_A, TutorialPos + new Vector2(190, 300), Color.White);
                }
                else if (CurrentTutorial == 3)
                {
                    guiBatch.Draw(TutorialBg, TutorialPos, Color.White);
                    guiBatch.DrawString(GameFont, "You now have the ability to use bombs.", TutorialPos + new Vector2(102, 52), Color.Black);
                    guiBatch.DrawString(GameFont, "You now have the ability to use bombs.", TutorialPos + new Vector2(100, 50), Color.White);
                    guiBatch.DrawString(GameFont, "Bombs will destroy nearby undamaged", TutorialPos + new Vector2(102, 152), Color.Black);
                    guiBatch.DrawString(GameFont, "Bombs will destroy nearby undamaged", TutorialPos + new Vector2(100, 150), Color.White);
                    guiBatch.DrawString(GameFont, "white tiles.", TutorialPos + new Vector2(102, 202), Color.Black);
                    guiBatch.DrawString(GameFont, "white tiles.", TutorialPos + new Vector2(100, 200), Color.White);
                    guiBatch.DrawString(GameFont, "To use a bomb press", TutorialPos + new Vector2(102, 302), Color.Black);
                    guiBatch.DrawString(GameFont, "To use a bomb press", TutorialPos + new Vector2(100, 300), Color.White);
                    guiBatch.Draw(Texture_Button_B, TutorialPos + new Vector2(400, 300), Color.White);
                }
                else if (CurrentTutorial == 4)
                {
                    guiBatch.Draw(TutorialBg, TutorialPos, Color.White);
                    guiBatch.DrawString(GameFont, "You can now double jump.", TutorialPos + new Vector2(82, 52), Color.Black);
                    guiBatch.DrawString(GameFont, "You can now double jump.", TutorialPos + new Vector2(80, 50), Color.White);
                    guiBatch.DrawString(GameFont, "To double jump press       while in mid air.", TutorialPos + new Vector2(82, 142), Color.Black);
                    guiBatch.DrawString(GameFont, "To double jump press       while in mid air.", TutorialPos + new Vector2(80, 140), Color.White);
                    guiBatch.Draw(Texture_Button_A, TutorialPos + new Vector2(380, 150), Color.White);
                    guiBatch.DrawString(GameFont, "DOUBLE JUMPING USES ENERGY! When you don't", TutorialPos + new Vector2(82, 242), Color.Black);
                    guiBatch.DrawString(GameFont, "DOUBLE JUMPING USES ENERGY! When you don't", TutorialPos + new Vector2(80, 240), Color.White);
                    guiBatch.DrawString(GameFont, "have any energy left you can't double jump!", TutorialPos + new Vector2(82, 292), Color.Black);
                    guiBatch.DrawString(GameFont, "have any energy left you can't double jump!", TutorialPos + new Vector2(80, 290), Color.White);
                }
                else if (CurrentTutorial == 5)
                {
                    guiBatch.Draw(TutorialBg, TutorialPos, Color.White);
                    guiBatch.DrawString(GameFont, "Time Bomb.", TutorialPos + new Vector2(82, 52), Color.Black);
                    guiBatch.DrawString(GameFont, "Time Bomb.", TutorialPos + new Vector2(80, 50), Color.White);
                    guiBatch.DrawString(GameFont, "To use a Time Bomb press", TutorialPos + new Vector2(82, 142), Color.Black);
                    guiBatch.DrawString(GameFont, "To use a Time Bomb press", TutorialPos + new Vector2(80, 140), Color.White);
                    guiBatch.Draw(Texture_Button_X, TutorialPos + new Vector2(450, 140), Color.White);
                    guiBatch.DrawString(GameFont, "This will last for 4 seconds and use one", TutorialPos + new Vector2(82, 242), Color.Black);
                    guiBatch.DrawString(GameFont, "This will last for 4 seconds and use one", TutorialPos + new Vector2(80, 240), Color.White);
                    guiBatch.DrawString(GameFont, "of your time bombs.", TutorialPos + new Vector2(82, 292), Color.Black);
                    guiBatch.DrawString(GameFont, "of your time bombs.", TutorialPos + new Vector2(80, 290), Color.White);
                }
                else if (CurrentTutorial == 7)
                {
                    guiBatch.Draw(TutorialBg, TutorialPos, Color.White);
                    guiBatch.DrawString(GameFont, "Life.", TutorialPos + new Vector2(82, 52), Color.Black);
                    guiBatch.DrawString(GameFont, "Life.", TutorialPos + new Vector2(80, 50), Color.White);
                    guiBatch.DrawString(GameFont, "You have picked up a Extra Life.", TutorialPos + new Vector2(82, 142), Color.Black);
                    guiBatch.DrawString(GameFont, "You have picked up a Extra Life.", TutorialPos + new Vector2(80, 140), Color.White);
                    guiBatch.DrawString(GameFont, "If you die you will continue from this location.", TutorialPos + new Vector2(82, 242), Color.Black);
                    guiBatch.DrawString(GameFont, "If you die you will continue from this location.", TutorialPos + new Vector2(80, 240), Color.White);
                }
                else if (CurrentTutorial == 6)
                {
                    guiBatch.Draw(TutorialBg, TutorialPos, Color.White);
                    guiBatch.DrawString(GameFont, "Checkpoint.", TutorialPos + new Vector2(82, 52), Color.Black);
                    guiBatch.DrawString(GameFont, "Checkpoint.", TutorialPos + new Vector2(80, 50), Color.White);
                    guiBatch.DrawString(GameFont, "If you die you will continue from this location.", TutorialPos + new Vector2(82, 142), Color.Black);
                    guiBatch.DrawString(GameFont, "If you die you will continue from this location.", TutorialPos + new Vector2(80, 140), Color.White);
                }
                else if (CurrentTutorial == 8)
                {
                    guiBatch.Draw(TutorialBg, TutorialPos, Color.White);
                    guiBatch.DrawString(GameFont, "Energy.", TutorialPos + new Vector2(82, 52), Color.Black);
                    guiBatch.DrawString(GameFont, "Energy.", TutorialPos + new Vector2(80, 50), Color.White);
                    guiBatch.DrawString(GameFont, "You are out of energy.", TutorialPos + new Vector2(82, 142), Color.Black);
                    guiBatch.DrawString(GameFont, "You are out of energy.", TutorialPos + new Vector2(80, 140), Color.White);
                    guiBatch.DrawString(GameFont, "You need more energy to double jump.", TutorialPos + new Vector2(82, 242), Color.Black);
                    guiBatch.DrawString(GameFont, "You need more energy to double jump.", TutorialPos + new Vector2(80, 240), Color.White);
                }
            }

            if (!PraticeModeEditor)
            {
                // Get Ready fades with (count - 200) / 800, so 1000 gives 1.0 and 600 gives 0.5.
                // Go! shows solid from 200 down to 0, then fades over 0 to -200; for example, -100
                // gives 0.5.
                if (GetReadyCountDown > 200)
                {
                    guiBatch.DrawString(LargeGameFont, "Get Ready", new Vector2((1280 / 2) + 3 - (LargeGameFont.MeasureString("Get Ready").X / 2), 263), Color.Black * ((GetReadyCountDown - 200) / 800));
                    guiBatch.DrawString(LargeGameFont, "Get Ready", new Vector2((1280 / 2) - (LargeGameFont.MeasureString("Get Ready").X / 2), 260), Color.White * ((GetReadyCountDown - 200) / 800));
                }
                else if (GetReadyCountDown > 0)
                {
                    guiBatch.DrawString(LargeGameFont, "Go!", new Vector2((1280 / 2) + 3 - (LargeGameFont.MeasureString("Go!").X / 2), 263), Color.Black);
                    guiBatch.DrawString(LargeGameFont, "Go!", new Vector2((1280 / 2) - (LargeGameFont.MeasureString("Go!").X / 2), 260), Color.White);
                }
                else
                {
                    guiBatch.DrawString(LargeGameFont, "Go!", new Vector2((1280 / 2) + 3 - (LargeGameFont.MeasureString("Go!").X / 2), 263), Color.Black * ((GetReadyCountDown + 200) / 200));
                    guiBatch.DrawString(LargeGameFont, "Go!", new Vector2((1280 / 2) - (LargeGameFont.MeasureString("Go!").X / 2), 260), Color.White * ((GetReadyCountDown + 200) / 200));
                }
            }

            // The pause menu draws inside this same batch, over the HUD.
            if (InGameMenu)
            {
                DrawInGameMenu(ref dt);
            }

            guiBatch.End();
        }

        /// <summary>
        /// Pause and game-over screen. The lava sprites are advanced here, because UpdateGame skips
        /// the lava while paused. The lava is drawn at screen origin as a backdrop.
        /// </summary>
        public void DrawInGameMenu(ref float dt)
        {
            Lava.Sprite.Update(dt);
            Lava.ReversSprite.Update(dt);

            Lava.Draw(ref guiBatch, Vector2.Zero);

            // HeightIndecator stretched over the whole screen at half black darkens the game
            // behind the menu.
            guiBatch.Draw(HeightIndecator, new Rectangle(0, 0, 1280, 720), Color.Black * 0.5f);

            // The batch ends around the bubble render and then restarts, so bubbles sit between
            // the dark overlay and the buttons.
            guiBatch.End();
            EffectRender.RenderEffect(BublbesEffect);
            guiBatch.Begin();

            // A game over shows a title and the final score, centred by measured width.
            if (GameOver)
            {
                guiBatch.DrawString(LargeGameFont, "GAME OVER", new Vector2(482, 32), Color.Black);
                guiBatch.DrawString(LargeGameFont, "GAME OVER", new Vector2(478, 28), Color.White);

                guiBatch.DrawString(LargeGameFont, "Score: " + ((49760 - (int)CurrentHighestPoint) + CurrentScore).ToString(), new Vector2((1280 / 2) + 3 - (LargeGameFont.MeasureString("Score: " + ((49760 - (int)CurrentHighestPoint) + CurrentScore).ToString()).X / 2), 203), Color.Black);
                guiBatch.DrawString(LargeGameFont, "Score: " + ((49760 - (int)CurrentHighestPoint) + CurrentScore).ToString(), new Vector2((1280 / 2) - (LargeGameFont.MeasureString("Score: " + ((49760 - (int)CurrentHighestPoint) + CurrentScore).ToString()).X / 2), 200), Color.White);
            }
            // Entry 1 is Resume while a run is live, Practice after a game over with a recorded
            // best, and blank otherwise.
            if (!GameOver)
            {
                //resume
                guiBatch.Draw(Menu_Button, new Vector2(540, 170), Color.White);
                guiBatch.DrawString(GameFont, "Resume", new Vector2(590, 190), Color.White);
            }
            else if (PersonalBest < float.PositiveInfinity)
            {
                guiBatch.Draw(Menu_Button, new Vector2(540, 170), Color.White);
                guiBatch.DrawString(GameFont, "Pratice", new Vector2(590, 190), Color.White);
            }
            guiBatch.Draw(Menu_Button, new Vector2(540, 350), Color.White);

            // Entry 2 reads Retry in a climb. In practice it reads Pratice Menu during a run and
            // Pratice Level during setup.
            if (!PraticeMode)
            {
                guiBatch.DrawString(GameFont, "Retry", new Vector2(600, 370), Color.White);
            }
            else if (!PraticeModeEditor)
            {
                guiBatch.DrawString(GameFont, "Pratice Menu", new Vector2(550, 370), Color.White);
            }
            else
            {
                guiBatch.DrawString(GameFont, "Pratice Level", new Vector2(550, 370), Color.White);
            }



            guiBatch.Draw(Menu_Button, new Vector2(540, 530), Color.White);
            guiBatch.DrawString(GameFont, "Main Menu", new Vector2(570, 550), Color.White);

            // Flasher climbs dt/100 per frame and drops by 2 once past 1, so |Flasher| blinks 1,
            // 0, 1 over about 200 ms.
            Flasher += dt / 100;
            if (Flasher > 1)
            {
                Flasher -= 2;
            }

            // The retry choice darkens the menu further and blinks an underline under Restart or
            // Check Point.
            if (RetryOption)
            {
                guiBatch.Draw(HeightIndecator, new Rectangle(0, 0, 1280, 720), Color.Black * 0.8f);

                guiBatch.Draw(Menu_Button, new Vector2(340, 370), Color.White);
                guiBatch.Draw(Menu_Button, new Vector2(740, 370), Color.White);
                guiBatch.DrawString(GameFont, "Restart", new Vector2(380, 390), Color.White);
                guiBatch.DrawString(GameFont, "Check Point", new Vector2(760, 390), Color.White);

                if (CurrentRetryOptions == 1)
                {
                    //restart
                    guiBatch.DrawString(GameFont, "_____", new Vector2(360, 390), Color.White * System.Math.Abs(Flasher));
                }
                else
                {
                    //checkpoint
                    guiBatch.DrawString(GameFont, "_____", new Vector2(760, 390), Color.White * System.Math.Abs(Flasher));
                }
            }
            else
            {
                // Cursor y is 192 + 180 * (opt - 1), giving 192, 372 and 552, just under the
                // buttons at 170, 350 and 530.
                guiBatch.DrawString(GameFont, "_____", new Vector2(560, 192 + (180 * (CurrentOpt - 1))), Color.White * System.Math.Abs(Flasher));
            }
        }

        /// <summary>
        /// Enters practice setup from the current run. It switches to menu music, takes the start
        /// cell from the player's tile (truncated), closes help, restores the world and puts the
        /// lava back at the saved practice height.
        /// </summary>
        public void SetPraticeMode()
        {
            GameMusic.ChangePlayList("menu");
            PraticeMode = true;
            GameOver = false;
            PraticeModeEditor = true;
            // For example, a player at (250, 1000) with 50-pixel tiles would give cell (5, 20).
            PraticeStartPos = Player.Pos / TileClass.TileSize;
            PraticeStartPos.X = (int)PraticeStartPos.X;
            PraticeStartPos.Y = (int)PraticeStartPos.Y;

            HelpMode = false;

            Arm.Reset();

            // Tiles are restored the same way as after a practice death.
            for (int x = 0; x < TileClass.HorTiles; x++)
            {
                for (int y = 0; y < TileClass.VerTiles; y++)
                {
                    if (Tiles[x, y].Type == 2 || Tiles[x, y].Type == 4)
                    {
                        if (Tiles[x, y].Type == 4)
                            Tiles[x, y].Sprite.Reset(false);

                        Tiles[x, y].Enabled = true;
                    }
                    if (Tiles[x, y].Type == 3)
                    {
                        Tiles[x, y].Sprite.Reset(false);
                        Tiles[x, y].Enabled = true;
                    }
                    if (Tiles[x, y].Type == 8)
                    {
                        Tiles[x, y].Enabled = true;
                        Tiles[x, y].BlowUp = false;
                        Tiles[x, y].TimeTillExsplode = 40;
                    }
                }
            }
            for (int i = 0; i < GameUpgades.Count; i++)
            {
                GameUpgades[i].used = false;
            }

            //gameobjects
            for (int i = 0; i < GameObjects.Count; i++)
            {
                GameObjects[i].Pos = GameObjects[i].StartPos;
                GameObjects[i].Vel = Vector2.Zero;
            }

            SlowDownTimeRemaining = 0;

            if (PraticeMode)
            {
                PraticeModeEditor = true;
                Lava.Height = PraticeLavaheight;
            }
            else
            {
                Lava.Reset();
                CurrentHighestPoint = float.PositiveInfinity;
                CurrentScore = 0;
                Game_Mode = false;

                if (Editor_Mode)
                {
                    Camera = Editor_Pos;
                }

                GameTransistions.FadeFrom(Color.Black, 1000);
                Menu.LockedOut = false;
                Menu.LockOutTimer = 0;
            }
        }

        /// <summary>
        /// Restores tiles, pickups and objects. Besides the usual types, it rewinds type 5 sprites
        /// with true. With resetall false, type 3 pickups keep their used flag, so lives already
        /// collected stay gone.
        /// </summary>
        public void ResetTiles(bool resetall)
        {
            for (int x = 0; x < TileClass.HorTiles; x++)
            {
                for (int y = 0; y < TileClass.VerTiles; y++)
                {
                    if (Tiles[x, y].Type == 2 || Tiles[x, y].Type == 4)
                    {
                        if (Tiles[x, y].Type == 4)
                            Tiles[x, y].Sprite.Reset(false);

                        Tiles[x, y].Enabled = true;
                    }
                    if (Tiles[x, y].Type == 3)
                    {
                        Tiles[x, y].Sprite.Reset(false);
                        Tiles[x, y].Enabled = true;
                    }
                    if (Tiles[x, y].Type == 5)
                    {
                        Tiles[x, y].Sprite.Reset(true);
                    }
                    if (Tiles[x, y].Type == 8)
                    {
                        Tiles[x, y].Enabled = true;
                        Tiles[x, y].BlowUp = false;
                        Tiles[x, y].TimeTillExsplode = 40;
                    }
                }
            }
            if (resetall)
            {
                for (int i = 0; i < GameUpgades.Count; i++)
                {
                    GameUpgades[i].used = false;
                }
            }
            else
            {
                for (int i = 0; i < GameUpgades.Count; i++)
                {
                    if (GameUpgades[i].type != 3)
                        GameUpgades[i].used = false;
                }
            }
            //gameobjects
            for (int i = 0; i < GameObjects.Count; i++)
            {
                GameObjects[i].Pos = GameObjects[i].StartPos;
                GameObjects[i].Vel = Vector2.Zero;
            }
        }

        /// <summary>
        /// Lets every tutorial show again, starting from the first.
        /// </summary>
        public void ResetShowTutorial()
        {
            ShowTutorial = true;
            CurrentTutorial = 0;
        }

        /// <summary>
        /// Pause menu input. With the retry sub-menu open, left and right choose restart or
        /// checkpoint and confirm restarts. Otherwise up and down move the cursor over three
        /// entries, and confirm resumes, opens the sub-menu or returns to the title. The move and
        /// lava sounds are stopped every paused frame.
        /// </summary>
        public void UpdateInGameMenu()
        {
            Player.MoveSound.Stop();
            Lava.LavaSound.Stop();

            if (RetryOption)
            {
                // Stick input counts only on the frame it crosses 0.1, giving one step per push,
                // like a button.
                if ((Kb.IsKeyDown(Keys.Left) & LastKb.IsKeyUp(Keys.Left)) || (Pad.DPad.Left == ButtonState.Pressed & LastPad.DPad.Left == ButtonState.Released) || (Pad.ThumbSticks.Left.X < -0.1f && LastPad.ThumbSticks.Left.X > -0.1f))
                {
                    CurrentRetryOptions--;
                    // CurrentRetryOptions is a byte. The clamp keeps it at 1 after a decrement
                    // from 1, which would otherwise give 0.
                    if (CurrentRetryOptions < 2)
                        CurrentRetryOptions = 1;
                }
                if ((Kb.IsKeyDown(Keys.Right) & LastKb.IsKeyUp(Keys.Right)) || (Pad.DPad.Right == ButtonState.Pressed & LastPad.DPad.Right == ButtonState.Released) || (Pad.ThumbSticks.Left.X > 0.1f && LastPad.ThumbSticks.Left.X < 0.1f))
                {
                    CurrentRetryOptions++;
                    if (CurrentRetryOptions > 2)
                        CurrentRetryOptions = 2;
                }
                // Confirm also happens without any press when no checkpoint exists, so choosing
                // Retry without one restarts at once.
                if ((Kb.IsKeyDown(Keys.Enter) & LastKb.IsKeyUp(Keys.Enter)) || (Pad.Buttons.A == ButtonState.Pressed & LastPad.Buttons.A == ButtonState.Released) || Player._CheckPointPos == Vector2.Zero)
                {
                    RetryOption = false;
                    //restart lvl
                    Attempts++;
                    InGameMenu = false;
                    GameMusic.Resume();

                    // Outside practice the run is recorded: first the personal best, then a level
                    // board score under the gamertag (with a fourth argument of false when not
                    // signed in to Live), or under Player1 when no gamer is signed in.
                    if (!PraticeMode)
                    {
                        //save profile
                        if (PersonalBest > CurrentHighestPoint)
                        {
                            PersonalBest = CurrentHighestPoint;
                        }

                        if (Gamer.SignedInGamers.Count > 0)
                        {
                            if (Gamer.SignedInGamers[PlayerOne.Controler] != null)
                            {
                                if (Gamer.SignedInGamers[PlayerOne.Controler].IsSignedInToLive)
                                    LeaderBoard.Add_Score(Gamer.SignedInGamers[PlayerOne.Controler].Gamertag, (49760 - (int)CurrentHighestPoint) + CurrentScore, "lvl1");
                                else
                                    LeaderBoard.Add_Score(Gamer.SignedInGamers[PlayerOne.Controler].Gamertag, (49760 - (int)CurrentHighestPoint) + CurrentScore, "lvl1", false);
                            }
                            else
                            {
                                LeaderBoard.Add_Score("Player1", (49760 - (int)CurrentHighestPoint) + CurrentScore, "lvl1", false);
                            }
                        }
                        else
                        {
                            LeaderBoard.Add_Score("Player1", (49760 - (int)CurrentHighestPoint) + CurrentScore, "lvl1", false);
                        }
                    }

                    // The profile is saved when a storage device is ready and the controlling
                    // player is signed in.
                    if (StorageDeviceHandler.GotDevice == 2 && Gamer.SignedInGamers.Count > 0 && Gamer.SignedInGamers[PlayerOne.Controler] != null)
                    {
                        ProfileSaveLoad.Save(StorageDeviceHandler.MainDevice, Gamer.SignedInGamers[PlayerOne.Controler].Gamertag + ".sav");
                    }

                    Arm.Reset();
                    // A restart scores from 0. A checkpoint retry sets the highest point to the
                    // checkpoint Y and CurrentScore to minus its height, so the score starts at 0
                    // there. For example, Y 40000 gives -9760, and 49760 - 40000 - 9760 = 0.
                    CurrentHighestPoint = float.PositiveInfinity;
                    if (CurrentRetryOptions == 1)
                    {
                        CurrentScore = 0;
                    }
                    else
                    {
                        CurrentHighestPoint = Player._CheckPointPos.Y;
                        CurrentScore = (int)(49760 - CurrentHighestPoint) * -1;
                    }
                    GameOver = false;
                    for (int x = 0; x < TileClass.HorTiles; x++)
                    {
                        for (int y = 0; y < TileClass.VerTiles; y++)
                        {
                            if (Tiles[x, y].Type == 2 || Tiles[x, y].Type == 4)
                            {
                                if (Tiles[x, y].Type == 4)
                                    Tiles[x, y].Sprite.Reset(false);

                                Tiles[x, y].Enabled = true;
                            }
                            if (Tiles[x, y].Type == 3)
                            {
                                Tiles[x, y].Sprite.Reset(false);
                                Tiles[x, y].Enabled = true;
                            }
                            if (Tiles[x, y].Type == 5)
                            {
                                Tiles[x, y].Sprite.Reset(true);
                            }
                            if (Tiles[x, y].Type == 8)
                            {
                                Tiles[x, y].Enabled = true;
                                Tiles[x, y].BlowUp = false;
                                Tiles[x, y].TimeTillExsplode = 40;
                            }
                        }
                    }
                    for (int i = 0; i < GameUpgades.Count; i++)
                    {
                        GameUpgades[i].used = false;
                    }

                    //gameobjects
                    for (int i = 0; i < GameObjects.Count; i++)
                    {
                        GameObjects[i].Pos = GameObjects[i].StartPos;
                        GameObjects[i].Vel = Vector2.Zero;
                    }

                    SlowDownTimeRemaining = 0;

                    // In practice, retrying from setup starts the chosen run as T does. Retrying
                    // during a run puts the player back on the start cell and returns to setup.
                    if (PraticeMode)
                    {
                        if (PraticeModeEditor)
                        {
                            InGameMenu = false;
                            PraticeModeEditor = false;
                            GameOver = false;
                            Player.Set(PraticeStartPos * TileClass.TileSize);
                            for (int i = 0; i < GameTurrets.Count; i++)
                            {
                                GameTurrets[i].Actiavated = true;
                            }
                            PraticeLavaheight = Lava.Height;
                            Arm.Reset();

                            for (int i = 0; i < GameUpgades.Count; i++)
                            {
                                if (GameUpgades[i].Pos.Y > PraticeStartPos.Y * TileClass.TileSize)
                                {
                                    if (GameUpgades[i].type == 1)
                                    {
                                        Player.MaxEnergy += 5;
                                        Player.Energy = Player.MaxEnergy;
                                    }
                                    else if (GameUpgades[i].type == 0)
                                    {
                                        Player.MaxHelth += 10;
                                        Player.Helth = Player.MaxHelth;
                                    }
                                    else if (GameUpgades[i].type == 2)
                                    {
                                        Player.TimeBombs++;
                                    }
                                }
                            }
                        }
                        else
                        {
                            Player.Set(PraticeStartPos * TileClass.TileSize);
                            for (int i = 0; i < GameTurrets.Count; i++)
                            {
                                GameTurrets[i].Actiavated = true;
                            }
                            PraticeModeEditor = true;
                            GameMusic.ChangePlayList("menu");
                        }
                    }
                    else
                    {
                        // Here CurrentHighestPoint already holds PositiveInfinity or the
                        // checkpoint Y set above.
                        if (CurrentHighestPoint < PersonalBest)
                        {
                            PersonalBest = CurrentHighestPoint;
                        }

                        Lava.Reset();

                        // A restart spawns at Editor_Start and forgets the checkpoint.
                        if (CurrentRetryOptions == 1)
                        {
                            Player.Set(Editor_Start);
                            Player._CheckPointPos = Vector2.Zero;
                        }
                        else
                        {
                            // A checkpoint retry first marks life and checkpoint pickups as used
                            // when their Y + 20 lies below the player's current Y. The player then
                            // reloads the checkpoint.
                            for (int i = 0; i < GameUpgades.Count; i++)
                            {
                                if (GameUpgades[i].type == 3 || GameUpgades[i].type == 5)
                                {
                                    if (GameUpgades[i].Pos.Y + 20 > Player.Pos.Y)
                                    {
                                        GameUpgades[i].used = true;
                                    }
                                }
                            }
                            Player.LoadCheckPointFromStart();
                        }

                        for (int i = 0; i < GameTurrets.Count; i++)
                        {
                            GameTurrets[i].Actiavated = true;
                        }
                        GameMusic.ChangePlayList("game");
                    }
                }
            }
            else
            {
                // Up and down move the cursor one entry per edge-triggered press, and down stops
                // at 3.
                if ((Kb.IsKeyDown(Keys.Up) & LastKb.IsKeyUp(Keys.Up)) || (Pad.DPad.Up == ButtonState.Pressed & LastPad.DPad.Up == ButtonState.Released) || (Pad.ThumbSticks.Left.Y > 0.1f && LastPad.ThumbSticks.Left.Y < 0.1f))
                {
                    CurrentOpt--;
                    // A game over has no Resume entry: its first entry is practice, which needs a
                    // personal best, so without one the cursor cannot move above option 2.
                    if (GameOver && PersonalBest == float.PositiveInfinity)
                    {
                        if (CurrentOpt < 2)
                            CurrentOpt = 2;
                    }
                    else
                    {
                        if (CurrentOpt < 1)
                            CurrentOpt = 1;
                    }
                }

                if ((Kb.IsKeyDown(Keys.Down) & LastKb.IsKeyUp(Keys.Down)) || (Pad.DPad.Down == ButtonState.Pressed & LastPad.DPad.Down == ButtonState.Released) || (Pad.ThumbSticks.Left.Y < -0.1f && LastPad.ThumbSticks.Left.Y > -0.1f))
                {
                    CurrentOpt++;
                    if (CurrentOpt > 3)
                    {
                        CurrentOpt = 3;
                    }
                }

                if ((Kb.IsKeyDown(Keys.Enter) & LastKb.IsKeyUp(Keys.Enter)) || (Pad.Buttons.A == ButtonState.Pressed & LastPad.Buttons.A == ButtonState.Released))
                {
                    // The confirming Enter is copied into last frame's state.
                    LastKb = Kb;
                    if (CurrentOpt == 1)
                    {
                        // After a game over, entry 1 goes to practice if a best exists. During a
                        // live run it resumes and clears the menu bubbles.
                        if (GameOver)
                        {
                            InGameMenu = false;
                            GameMusic.Resume();
                            if (PersonalBest < float.PositiveInfinity)
                                SetPraticeMode();
                        }
                        else
                        {
                            InGameMenu = false;
                            GameMusic.Resume();
                            BublbesEffect.Clear();
                        }

                    }
                    // Entry 2 opens the retry choice, preselecting checkpoint when one is stored.
                    if (CurrentOpt == 2 && !RetryOption)
                    {
                        RetryOption = true;
                        if (Player._CheckPointPos == Vector2.Zero)
                        {
                            CurrentRetryOptions = 1;
                        }
                        else
                        {
                            CurrentRetryOptions = 2;
                        }
                    }
                    // Entry 3 records the run as Retry does, leaves practice, resets the world and
                    // hands control back to the title menu with a fade in from black.
                    if (CurrentOpt == 3)
                    {
                        BublbesEffect.Clear();
                        InGameMenu = false;
                        GameMusic.Resume();
                        
                        if (!PraticeMode)
                        {
                            if (PersonalBest > CurrentHighestPoint)
                            {
                                PersonalBest = CurrentHighestPoint;
                            }

                            if (Gamer.SignedInGamers.Count > 0)
                            {
                                if (Gamer.SignedInGamers[PlayerOne.Controler] != null)
                                {
                                    if (Gamer.SignedInGamers[PlayerOne.Controler].IsSignedInToLive)
                                        LeaderBoard.Add_Score(Gamer.SignedInGamers[PlayerOne.Controler].Gamertag, (49760 - (int)CurrentHighestPoint) + CurrentScore, "lvl1");
                                    else
                                        LeaderBoard.Add_Score(Gamer.SignedInGamers[PlayerOne.Controler].Gamertag, (49760 - (int)CurrentHighestPoint) + CurrentScore, "lvl1", false);
                                }
                                else
                                {
                                    LeaderBoard.Add_Score("Player1", (49760 - (int)CurrentHighestPoint) + CurrentScore, "lvl1", false);
                                }
                            }
                            else
                            {
                                LeaderBoard.Add_Score("Player1", (49760 - (int)CurrentHighestPoint) + CurrentScore, "lvl1", false);
                            }
                        }

                        if (StorageDeviceHandler.GotDevice == 2 && Gamer.SignedInGamers.Count > 0 && Gamer.SignedInGamers[PlayerOne.Controler] != null)
                        {
                            ProfileSaveLoad.Save(StorageDeviceHandler.MainDevice, Gamer.SignedInGamers[PlayerOne.Controler].Gamertag + ".sav");
                        }

                        // Practice flags are cleared before the reset below, so it takes the
                        // non-practice path.
                        if (PraticeMode)
                        {
                            PraticeMode = false;
                            PraticeModeEditor = false;
                            InGameMenu = false;
                        }

                        GameOver = false;
                        GameMusic.ChangePlayList("menu");

                        Arm.Reset();

                        // This tile reset matches the practice and retry paths, except that type 5
                        // sprites are not rewound here.
                        for (int x = 0; x < TileClass.HorTiles; x++)
                        {
                            for (int y = 0; y < TileClass.VerTiles; y++)
                            {
                                if (Tiles[x, y].Type == 2 || Tiles[x, y].Type == 4)
                                {
                                    if (Tiles[x, y].Type == 4)
                                        Tiles[x, y].Sprite.Reset(false);

                                    Tiles[x, y].Enabled = true;
                                }
                                if (Tiles[x, y].Type == 3)
                                {
                                    Tiles[x, y].Sprite.Reset(false);
                                    Tiles[x, y].Enabled = true;
                                }
                                if (Tiles[x, y].Type == 8)
                                {
                                    Tiles[x, y].Enabled = true;
                                    Tiles[x, y].BlowUp = false;
                                    Tiles[x, y].TimeTillExsplode = 40;
                                }
                            }
                        }
                        for (int i = 0; i < GameUpgades.Count; i++)
                        {
                            GameUpgades[i].used = false;
                        }

                        //gameobjects
                        for (int i = 0; i < GameObjects.Count; i++)
                        {
                            GameObjects[i].Pos = GameObjects[i].StartPos;
                            GameObjects[i].Vel = Vector2.Zero;
                        }

                        SlowDownTimeRemaining = 0;

                        if (PraticeMode)
                        {
                            PraticeModeEditor = true;
                            Lava.Height = PraticeLavaheight;
                        }
                        else
                        {
                            Lava.Reset();
                            CurrentHighestPoint = float.PositiveInfinity;
                            CurrentScore = 0;
                            Game_Mode = false;

                            if (Editor_Mode)
                            {
                                Camera = Editor_Pos;
                            }

                            // Fades in from black, and clears the title menu's lockout state so it
                            // starts fresh.
                            GameTransistions.FadeFrom(Color.Black, 1000);
                            Menu.LockedOut = false;
                            Menu.LockOutTimer = 0;
                        }
                    }
                }
            }
        }
    }
}
