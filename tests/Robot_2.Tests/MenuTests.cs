/*
 * Drives the real game through GameRun, from the splash screen into the menus, and checks what
 * each step leaves in Game1's state: the content loaded at start, the claim that signs a gamer in
 * and reads a seeded profile and score files, profile saving and loading, button navigation, stage
 * select in trial mode, the options page and the seeded leaderboard. Each test but the last owns
 * one GameRun and disposes it at the end. The last test instead starts the built program as its
 * own process and types into its window with xdotool, to see that choosing Exit ends it with code
 * 0.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using System.Collections.Generic;
using BelreRo.Networking;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using ProjectMercury.Emitters;
using Xunit;

namespace Robot_2.Tests
{
    /// <summary>The start, the claim and the menus, through the real Game1.</summary>
    public class MenuTests
    {
        [Fact]
        public void Start_loads_the_content_and_shows_the_splash_screen()
        {
            using (GameRun run = new GameRun())
            {
                Game1 game = run.Game;
                // The back buffer is expected at 1280 by 720 as soon as the constructor's first
                // frames have run.
                Assert.Equal(1280, game.GraphicsDevice.PresentationParameters.BackBufferWidth);
                Assert.Equal(720, game.GraphicsDevice.PresentationParameters.BackBufferHeight);
                Assert.True(game.Menu.SplashScreen);
                // Every tile texture slot must be filled, so a missing asset fails here rather
                // than during play.
                Assert.All(game.TileTextures, t => Assert.NotNull(t));
                Assert.IsType<ConeEmitter>(game.IceEffect[1]);
                Assert.NotNull(game.TimeDistorationEffect.CurrentTechnique);
                // Texture 2 must divide into eight columns of 50 pixels, a width of 400, matching
                // the 50-unit tile size the play tests place the robot by.
                Assert.Equal(50, game.TileTextures[2].Width / 8);
            }
        }

        [Fact]
        public void Enter_claims_the_game_signs_in_and_loads_the_profile_and_scores()
        {
            using (GameRun run = new GameRun())
            {
                // The profile is written before the claim so that the sign-in finds it at
                // profile/<user name>.sav; its 7 and 37000 come back below as Attempts and
                // PersonalBest.
                string profile = Path.Combine(run.Storage.Path, "profile");
                Directory.CreateDirectory(profile);
                using (Stream file = File.Create(Path.Combine(profile, Environment.UserName + ".sav")))
                    new XmlSerializer(typeof(ProfileData)).Serialize(file, new ProfileData(7, 37000));
                // Both score files go in HighScores; Scores.dat holds one entry for "lvl1", and
                // BadScores.dat holds an empty list.
                string scores = Path.Combine(run.Storage.Path, "HighScores");
                Directory.CreateDirectory(scores);
                XmlSerializer serializer = new XmlSerializer(typeof(List<HighScoreLevel>));
                using (Stream file = File.Create(Path.Combine(scores, "Scores.dat")))
                    serializer.Serialize(file, new List<HighScoreLevel> { new HighScoreLevel { Name = "stored", Score = 1234, Level = "lvl1" } });
                using (Stream file = File.Create(Path.Combine(scores, "BadScores.dat")))
                    serializer.Serialize(file, new List<HighScoreLevel>());

                run.Claim();
                // Ten frames beyond the claim give the loading that follows the sign-in time to
                // finish before anything is read.
                run.Frames(10);

                Game1 game = run.Game;
                Assert.False(game.Menu.SplashScreen);
                Assert.Equal(PlayerIndex.One, game.PlayerOne.Controler);
                Assert.Equal(Environment.UserName, Gamer.SignedInGamers[PlayerIndex.One].Gamertag);
                // After the claim the storage handler is expected to report GotDevice as 2 and
                // LoadSoon as cleared.
                Assert.Equal(2, game.StorageDeviceHandler.GotDevice);
                Assert.False(game.LoadSoon);
                Assert.Equal(7, game.Attempts);
                Assert.Equal(37000, game.PersonalBest);
                // A personal best of 37000 unlocks three stages. Lower Y is higher up the climb:
                // across these tests 45000 gives 1, 44000 gives 2, 37000 gives 3 and 29000 gives
                // 4.
                Assert.Equal(3, game.Menu.NumberOfStagesAvaiblile);
                Assert.Contains(game.LeaderBoard.LevelScores["lvl1"].Scores, s => s.Name == "stored");
            }
        }

        [Fact]
        public void The_profile_is_saved_with_its_stage_unlocks_and_read_back()
        {
            using (GameRun run = new GameRun())
            {
                run.Claim();
                Game1 game = run.Game;
                game.Attempts = 4;
                game.PersonalBest = 45000;
                // Saving also sets the stage count from PersonalBest, so 45000 leaves it at 1.
                game.ProfileSaveLoad.Save(game.StorageDeviceHandler.MainDevice, "a.sav");
                Assert.Equal(1, game.Menu.NumberOfStagesAvaiblile);

                // Infinity, a best with no height reached, is saved to its own file to check that
                // it round-trips.
                game.PersonalBest = float.PositiveInfinity;
                game.ProfileSaveLoad.Save(game.StorageDeviceHandler.MainDevice, "none.sav");

                game.PersonalBest = 29000;
                game.ProfileSaveLoad.Save(game.StorageDeviceHandler.MainDevice, "b.sav");
                Assert.Equal(4, game.Menu.NumberOfStagesAvaiblile);

                // The count is reset before each load, so the values that follow can only come
                // from the loaded file's best.
                game.Menu.NumberOfStagesAvaiblile = 1;
                game.ProfileSaveLoad.Load(game.StorageDeviceHandler.MainDevice, "a.sav");
                Assert.Equal(4, game.Attempts);
                Assert.Equal(45000, game.PersonalBest);
                Assert.Equal(1, game.Menu.NumberOfStagesAvaiblile);

                game.ProfileSaveLoad.Load(game.StorageDeviceHandler.MainDevice, "none.sav");
                Assert.Equal(float.PositiveInfinity, game.PersonalBest);

                game.ProfileSaveLoad.Load(game.StorageDeviceHandler.MainDevice, "b.sav");
                Assert.Equal(4, game.Menu.NumberOfStagesAvaiblile);

                // A profile that cannot be read is closed again, so it can be saved over.
                File.WriteAllText(Path.Combine(run.Storage.Path, "profile", "bad.sav"), "not a profile");
                game.ProfileSaveLoad.Load(game.StorageDeviceHandler.MainDevice, "bad.sav");
                // Attempts go to 9 for the save and to 0 before the reload, so reading 9 proves
                // the new save replaced the unreadable file.
                game.Attempts = 9;
                game.ProfileSaveLoad.Save(game.StorageDeviceHandler.MainDevice, "bad.sav");
                game.Attempts = 0;
                game.ProfileSaveLoad.Load(game.StorageDeviceHandler.MainDevice, "bad.sav");
                Assert.Equal(9, game.Attempts);
            }
        }

        [Fact]
        public void Left_and_right_move_among_the_buttons_and_backspace_steps_back()
        {
            using (GameRun run = new GameRun())
            {
                run.Claim();
                MenuClass menu = run.Game.Menu;
                // Left on the first button stays at index 0.
                run.Press(Keys.Left);
                Assert.Equal(0, menu.Opt_Selected);
                // Four presses of Right from index 0 stop at 3, so the fourth press is held at the
                // last button.
                for (int i = 0; i < 4; i++)
                    run.Press(Keys.Right);
                Assert.Equal(3, menu.Opt_Selected);
                run.Press(Keys.Left);
                run.Press(Keys.Left);
                run.Press(Keys.Left);
                Assert.Equal(0, menu.Opt_Selected);

                // Enter on button 0 opens stage select; the first Back closes it to the main menu,
                // and the second Back returns to the splash.
                run.Press(Keys.Enter);
                Assert.True(menu.showingStageSelect);
                run.Press(Keys.Back);
                Assert.False(menu.showingStageSelect);
                Assert.False(menu.SplashScreen);
                run.Press(Keys.Back);
                Assert.True(menu.SplashScreen);
            }
        }

        [Fact]
        public void Section_one_starts_the_climb_and_a_trial_refuses_section_two()
        {
            using (GameRun run = new GameRun())
            {
                run.Claim();
                Game1 game = run.Game;
                // All four stages are unlocked so that Down can reach section two; the trial mode
                // set in GameRun is what refuses it.
                game.Menu.NumberOfStagesAvaiblile = 4;
                run.Press(Keys.Enter);
                run.Frames(40);
                run.Press(Keys.Down);
                run.Press(Keys.Enter);
                // Enter on section two leaves Game_Mode off and raises IsTrailMode instead.
                Assert.False(game.Game_Mode);
                Assert.True(game.Menu.IsTrailMode);

                run.Press(Keys.Up);
                run.Press(Keys.Enter);
                Assert.True(game.Game_Mode);
                Assert.Equal(1, game.Attempts);
                // The climb starts at (100, 49760) with the "Get Ready" countdown still above
                // 1900, and the level, turrets and objects are all loaded.
                Assert.Equal(new Vector2(100, 49760), game.Player.Pos);
                Assert.True(game.GetReadyCountDown > 1900);
                Assert.Equal(1, game.Tiles[0, 500].Type);
                Assert.NotEmpty(game.GameTurrets);
                Assert.NotEmpty(game.GameObjects);
            }
        }

        [Fact]
        public void X_in_stage_select_shows_the_offline_profiles_purchase_error()
        {
            using (GameRun run = new GameRun())
            {
                // With no Claim, the two Enters reach stage select before the profile's sign-in
                // frames have run, and X then shows error 1.
                run.Press(Keys.Enter);
                run.Press(Keys.Enter);
                run.Press(Keys.X);
                Assert.Equal(1, run.Game.Menu.ErrorBuyingGame);
                run.Press(Keys.Enter);
                Assert.Equal(0, run.Game.Menu.ErrorBuyingGame);

                // After 70 frames, the wait Claim uses, the profile is signed in, so X shows error
                // 2 while trial mode holds, and dismissing it does not start play.
                run.Frames(70);
                run.Press(Keys.X);
                Assert.Equal(2, run.Game.Menu.ErrorBuyingGame);
                Assert.True(Guide.IsTrialMode);
                run.Press(Keys.Enter);
                Assert.Equal(0, run.Game.Menu.ErrorBuyingGame);
                Assert.False(run.Game.Game_Mode);
            }
        }

        [Fact]
        public void Options_change_the_volumes_and_force_feedback()
        {
            using (GameRun run = new GameRun())
            {
                run.Claim();
                Game1 game = run.Game;
                // The second button opens options; the 90 frames let it open before the rows are
                // changed.
                run.Press(Keys.Right);
                run.Press(Keys.Enter);
                run.Frames(90);
                float music = game.GameMusic.Current_Volume;
                float sound = SoundEffect.MasterVolume;

                // On the first row Left lowers the music by 0.1; Down then Right raises the sound
                // effects by 0.1. Both are compared to 3 decimal places, since float steps of 0.1
                // are not exact.
                run.Press(Keys.Left);
                Assert.Equal(music - 0.1f, game.GameMusic.Current_Volume, 3);
                run.Press(Keys.Down);
                run.Press(Keys.Right);
                Assert.Equal(sound + 0.1f, SoundEffect.MasterVolume, 3);
                // On the third row each Enter toggles force feedback, to 0 and then back to 1.
                run.Press(Keys.Down);
                run.Press(Keys.Enter);
                Assert.Equal(0, game.PlayerOne.RumbleStrenth);
                run.Press(Keys.Enter);
                Assert.Equal(1, game.PlayerOne.RumbleStrenth);
            }
        }

        [Fact]
        public void The_scoreboard_lists_the_seeded_scores_best_first()
        {
            using (GameRun run = new GameRun())
            {
                run.Claim();
                // The fresh storage folder has no score files, so the "lvl1" board holds only its
                // four built-in entries, in descending score order.
                string[] names = run.Game.LeaderBoard.LevelScores["lvl1"].Scores.Select(s => s.Name).ToArray();
                Assert.Equal(new[] { "lanvevio", "skyclimber7", "lavadodger", "zalneto" }, names);
            }
        }

        /// <summary>
        /// The program itself, as a player runs it: Enter, Right three times, Enter on Exit.
        /// </summary>
        [Fact]
        public void Exit_fades_out_and_the_program_ends()
        {
            using (TempFolder storage = new TempFolder())
            {
                // The built Robot_2.dll runs from the test output folder, with ROBOT2_STORAGE
                // pointing its saves at the temporary folder.
                ProcessStartInfo start = new ProcessStartInfo("dotnet", "Robot_2.dll") { WorkingDirectory = AppContext.BaseDirectory };
                start.Environment["ROBOT2_STORAGE"] = storage.Path;
                using (Process game = Process.Start(start))
                {
                    try
                    {
                        // The search by process id is polled up to 100 times, 200 ms apart, about
                        // 20 seconds, until xdotool prints a window id; its first line is used.
                        string window = "";
                        for (int i = 0; i < 100 && window == ""; i++)
                        {
                            Thread.Sleep(200);
                            window = Xdotool("search --pid " + game.Id).Split('\n')[0].Trim();
                        }
                        // The window is focused so the keys that follow reach the game.
                        Xdotool("windowfocus " + window);
                        // The claim opens the profile's storage container, which shows it was seen.
                        string profile = Path.Combine(storage.Path, "profile");
                        // Return is sent up to 10 times, each followed by up to 4 seconds of
                        // waiting for the profile folder, so a press the game does not act on is
                        // repeated.
                        for (int i = 0; i < 10 && !Directory.Exists(profile); i++)
                        {
                            Key("Return");
                            for (int wait = 0; wait < 40 && !Directory.Exists(profile); wait++)
                                Thread.Sleep(100);
                        }
                        // Three Rights from the first button reach Exit, the fourth, as in the
                        // navigation test above.
                        foreach (string key in new[] { "Right", "Right", "Right", "Return" })
                            Key(key);
                        // The game gets 20 seconds to fade out and end, and it must exit with code
                        // 0.
                        Assert.True(game.WaitForExit(20000));
                        Assert.Equal(0, game.ExitCode);
                    }
                    finally
                    {
                        // A game still running after a failed assertion is killed so no window
                        // outlives the test.
                        if (!game.HasExited)
                            game.Kill();
                    }
                }
            }
        }

        /// <summary>
        /// Each key is held for 150 ms and followed by a 350 ms gap, so the game can read it as
        /// down and then as up before the next key arrives.
        /// </summary>
        static void Key(string key)
        {
            Xdotool("keydown " + key);
            Thread.Sleep(150);
            Xdotool("keyup " + key);
            Thread.Sleep(350);
        }

        /// <summary>
        /// Runs xdotool with its output redirected and returns what it printed.
        /// </summary>
        static string Xdotool(string arguments)
        {
            ProcessStartInfo start = new ProcessStartInfo("xdotool", arguments) { RedirectStandardOutput = true };
            using (Process xdotool = Process.Start(start))
            {
                // The output is read to the end before WaitForExit, so a full pipe cannot block
                // the child while the test waits for it.
                string output = xdotool.StandardOutput.ReadToEnd();
                xdotool.WaitForExit();
                return output;
            }
        }
    }
}
