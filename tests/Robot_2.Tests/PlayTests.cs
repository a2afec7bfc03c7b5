/*
 * Plays the climb through GameRun and checks what the game does to the robot and the level: moving
 * and jumping with energy, lava damage, bombs, each special tile, turret shots and the lifting
 * arm, death and respawn, the pause menu, practice mode, finishing, the editor, music, rumble and
 * screen fades. Most tests begin with StartClimb and then place the robot by setting Player.Pos
 * and Vel directly. World positions are tile indices times 50, and the climb starts at (100,
 * 49760), where lower Y is higher. Tests built with pad: true attach a controller before the game
 * starts; the practice and rumble tests make a VirtualPad afterwards to move its stick or read its
 * motors.
 */
using System;
using System.IO;
using System.Reflection;
using BelreRo;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Xunit;

namespace Robot_2.Tests
{
    /// <summary>The climb and what it rests on, through the real Game1.</summary>
    public class PlayTests
    {
        [Fact]
        public void The_climb_moves_jumps_picks_up_and_pays_for_the_lava()
        {
            using (GameRun run = new GameRun(pad: true))
            {
                Game1 game = run.Game;
                // Tutorials are on so that the first one appears once "Get Ready" is over.
                game.ShowTutorial = true;
                run.Claim();
                run.Press(Keys.Enter);
                run.Press(Keys.Enter);
                // Two Enters from the menu start section one with the countdown still above 1500;
                // the 130 frames that follow run it out.
                Assert.True(game.GetReadyCountDown > 1500);
                run.Frames(130);
                Assert.True(game.ShowingTutorial);
                Assert.Equal(1, game.CurrentTutorial);
                run.Press(Keys.Enter);
                Assert.False(game.ShowingTutorial);
                Assert.False(game.InGameMenu);

                // Tutorials go off here so none interrupt the movement checks.
                game.ShowTutorial = false;
                // Forty frames holding Right take the robot from x 100 to past 250, and the
                // distance already counts towards the score.
                run.Frames(40, Keys.Right);
                Assert.True(game.Player.Pos.X > 250);
                Assert.Equal(5, game.Player.MaxEnergy);
                Assert.True(game.CurrentScore > 0);

                // The robot goes back to the start and settles for 3 frames, so floor is the Y it
                // stands at.
                game.Player.Pos = new Vector2(100, 49760);
                game.Player.Vel = Vector2.Zero;
                run.Frames(3);
                float floor = game.Player.Pos.Y;
                // Five frames of Space lift it more than 30 units above the floor.
                run.Frames(5, Keys.Space);
                Assert.True(game.Player.Pos.Y < floor - 30);
                // Releasing Space for a frame and pressing it again in the air leaves Energy at 4,
                // one under the MaxEnergy of 5.
                run.Frames(1);
                run.Frames(2, Keys.Space);
                Assert.Equal(4, game.Player.Energy);

                // Sixty frames let the robot land before the lava is placed.
                run.Frames(60);
                float health = game.Player.Helth;
                // The lava surface is set 20 units below the robot's position, and ten frames must
                // cost more than 9 health.
                game.Lava.Height = game.Player.Pos.Y + 20;
                run.Frames(10);
                Assert.True(game.Player.Helth < health - 9);
                Assert.True(game.Lava.Height < game.Player.Pos.Y + 20);

                // With the wall cut away, the robot can stand in the last column.
                for (int y = 990; y < 996; y++)
                    game.Tiles[TileClass.HorTiles - 1, y].Enabled = false;
                // Column HorTiles - 1 begins at (HorTiles - 1) * 50, plus 5 to sit inside it; 996
                // * 50 - 40 = 49760 stands the robot on row 996, the same Y as the climb's start.
                game.Player.Pos = new Vector2((TileClass.HorTiles - 1) * 50 + 5, 996 * 50 - 40);
                game.Player.Vel = Vector2.Zero;
                run.Frames(5);
                // A Y unchanged after five frames means row 996 in that column holds the robot, so
                // it neither falls nor gets pushed out.
                Assert.Equal(996 * 50 - 40, game.Player.Pos.Y);
            }
        }

        [Fact]
        public void A_bomb_breaks_rock_arms_bomb_tiles_and_pushes_objects()
        {
            using (GameRun run = new GameRun(pad: true))
            {
                Game1 game = run.Game;
                run.StartClimb();
                // The first rock stair is row 992, columns 9 to 11; bomb tiles lie on row 995.
                game.Player.Pos = new Vector2(450, 992 * 50 - 40);
                game.Player.Vel = Vector2.Zero;
                // Tile (8, 992) is given the bomb tiles' texture 8, so its disabling below shows
                // the blast sets it off.
                game.Tiles[8, 992].LoadTexture(8, game.TileTextures);
                game.GameObjects[0].Pos = new Vector2(520, 49500);
                // B drops a bomb, and 70 frames cover its fuse and blast, after which the rock,
                // the bomb tile and the placed object are checked along with at least 100 points.
                run.Press(Keys.B);
                run.Frames(70);

                Assert.False(game.Tiles[10, 992].Enabled);
                Assert.False(game.Tiles[8, 992].Enabled);
                Assert.True(game.GameObjects[0].Pos.X > 500);
                Assert.True(game.CurrentScore >= 100);
            }
        }

        [Fact]
        public void Tiles_crumble_melt_fade_bounce_shock_and_bomb_tiles_blow_up_in_the_lava()
        {
            using (GameRun run = new GameRun(pad: true))
            {
                Game1 game = run.Game;
                run.StartClimb();
                TileClass[,] tiles = game.Tiles;
                // The level's types along the stairs: 1 at (5, 994), 2 at (9, 992), 3 at (13,
                // 990), 4 at (17, 988), 5 at (13, 986), 6 at (9, 984) and 2 again at (5, 982).
                Assert.Equal(new byte[] { 1, 2, 3, 4, 5, 6, 2 }, new[] { tiles[5, 994].Type, tiles[9, 992].Type, tiles[13, 990].Type, tiles[17, 988].Type, tiles[13, 986].Type, tiles[9, 984].Type, tiles[5, 982].Type });
                // The edge column gets a bomb tile too, for the lava check at the end.
                tiles[0, 995].LoadTexture(8, game.TileTextures);

                // Landing on type 3 starts it crumbling; it is gone once its animation ends. The
                // wait stops there, before the robot falls through into the lava.
                Land(run, 13, 990);
                for (int i = 0; i < 40 && tiles[13, 990].Enabled; i++)
                    run.Frames(1);
                Assert.False(tiles[13, 990].Enabled);

                // Type 6 throws a hard landing back up.
                game.Player.Pos = new Vector2(450, 984 * 50 - 100);
                // X 450 is column 9, above the type 6 tile at (9, 984), 100 units over it and
                // falling at 20; a Y speed below -10 counts as thrown back up.
                game.Player.Vel = new Vector2(0, 20);
                bool thrown = false;
                for (int i = 0; i < 20 && !thrown; i++)
                {
                    run.Frames(1);
                    thrown = game.Player.Vel.Y < -10;
                }
                Assert.True(thrown);

                // Type 7 costs health on contact.
                float health = game.Player.Helth;
                Land(run, 7, 982);
                Assert.True(game.Player.Helth < health);
                // The robot returns to the start at full health, so the 250 frames that follow
                // cannot kill it.
                game.Player.Pos = new Vector2(100, 49760);
                game.Player.Helth = 100;

                // Type 5 comes and goes: solid for three of its four frames.
                run.Frames(250);
                // Whichever frame the tile reached in 250 frames, it must be solid unless on frame
                // 3.
                Assert.Equal(tiles[13, 986].Sprite.CurrentFrame != 3, tiles[13, 986].Enabled);

                // Bomb tiles blow up once the lava is over them, also one in the edge column.
                game.Lava.Height = 995 * 50;
                // Ten frames after the surface is set to 49750, the top of row 995, both
                // edge-column bomb tiles must be gone.
                run.Frames(10);
                Assert.False(tiles[19, 995].Enabled);
                Assert.False(tiles[0, 995].Enabled);
            }
        }

        /// <summary>
        /// Places the robot in column x, inset 5, and 45 units above row y's top (5 more than
        /// standing height), falling at 5, then runs 3 frames to land.
        /// </summary>
        static void Land(GameRun run, int x, int y)
        {
            run.Game.Player.Pos = new Vector2(x * 50 + 5, y * 50 - 45);
            run.Game.Player.Vel = new Vector2(0, 5);
            run.Frames(3);
        }

        [Fact]
        public void A_turret_shot_hurts_and_freezes_and_the_arm_catches_and_lifts()
        {
            using (GameRun run = new GameRun(pad: true))
            {
                Game1 game = run.Game;
                run.StartClimb();
                TurretClass turret = game.GameTurrets[0];
                // The robot sits 150 units right of the turret and 10 above it.
                game.Player.Pos = turret.Pos + new Vector2(150, -10);
                game.Player.Vel = Vector2.Zero;
                float health = game.Player.Helth;
                // Each frame pins the robot in the line of fire and keeps the camera 300 units
                // above the turret, until 40 health is lost or 200 frames pass.
                for (int i = 0; i < 200 && game.Player.Helth > health - 40; i++)
                {
                    game.Player.Pos = turret.Pos + new Vector2(150, -10);
                    game.Camera.Y = turret.Pos.Y - 300;
                    run.Frames(1);
                }
                Assert.True(game.Player.Helth <= health - 40);
                Assert.True(game.Player.frozentimer > 0);

                // Two shots that end in the same update, in the wall, are both taken away.
                System.Collections.IList shots = (System.Collections.IList)typeof(TurretClass).GetField("Bullets", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(turret);
                shots.Clear();
                // Both shots start at x 10 on the turret's row; one frame must remove both from
                // the list.
                shots.Add(new WaterBullet(new Vector2(10, turret.Pos.Y)));
                shots.Add(new WaterBullet(new Vector2(10, turret.Pos.Y)));
                game.Camera.Y = turret.Pos.Y - 300;
                run.Frames(1);
                Assert.Empty(shots);

                game.Player.frozentimer = 0;
                // The freeze is cleared first so the robot can be caught at (520, 37260); three
                // frames let the arm take it.
                game.Player.Pos = new Vector2(520, 37260);
                run.Frames(3);
                Assert.True(game.Arm.GotPlayer);
                float armY = game.Player.Pos.Y;
                // With lava 300 units below, 30 frames must carry the robot higher, to a smaller
                // Y.
                game.Lava.Height = game.Player.Pos.Y + 300;
                run.Frames(30);
                Assert.True(game.Player.Pos.Y < armY);
            }
        }

        [Fact]
        public void Dying_with_a_life_respawns_at_the_checkpoint_and_without_one_is_game_over()
        {
            using (GameRun run = new GameRun(pad: true))
            {
                Game1 game = run.Game;
                run.StartClimb();
                // The checkpoint and one extra life both sit at (500, 49000), so Lives goes from 0
                // to 1.
                game.Player.AddCheckPoint(new Vector2(500, 49000));
                game.Player.AddLife(new Vector2(500, 49000));
                Assert.Equal(1, game.Player.Lives);
                game.Player.Helth = -1;
                run.Frames(2);
                Assert.True(game.Player.Dead);
                // The wreck stays 2.6 s; a slow machine may run more updates a frame, so look each frame.
                for (int i = 0; i < 400 && game.Player.Dead; i++)
                    run.Frames(1);
                Assert.False(game.Player.Dead);
                Assert.Equal(0, game.Player.Lives);
                Assert.Equal(game.Player._CheckPointPos, game.Player.Pos);
                Assert.Equal(100, game.Player.Helth);
                // Respawning uses the life, restores 100 health at the checkpoint and counts as a
                // second attempt.
                Assert.Equal(2, game.Attempts);

                // After 130 frames a death with no life left opens the in-game menu instead of the
                // wreck.
                run.Frames(130);
                game.Player.Helth = -1;
                run.Frames(2);
                Assert.True(game.InGameMenu);
                Assert.False(game.Player.Dead);
            }
        }

        [Fact]
        public void The_pause_menu_resumes_retries_and_returns_to_the_menu_saving_the_profile()
        {
            using (GameRun run = new GameRun(pad: true))
            {
                Game1 game = run.Game;
                run.StartClimb();
                // Escape opens the pause menu, and Enter on its first item resumes.
                run.Press(Keys.Escape);
                Assert.True(game.InGameMenu);
                run.Press(Keys.Enter);
                Assert.False(game.InGameMenu);

                // Two frames at Y 44000 record that height as the best.
                game.Player.Pos = new Vector2(250, 44000);
                run.Frames(2);
                run.Press(Keys.Escape);
                // Down and Enter retry: the attempt count rises to 2, the best of 44000 unlocks 2
                // stages and is saved to the profile file, and the robot is back at the start.
                run.Press(Keys.Down);
                run.Press(Keys.Enter);
                Assert.False(game.InGameMenu);
                Assert.Equal(2, game.Attempts);
                Assert.Equal(44000, game.PersonalBest, 0);
                Assert.Equal(new Vector2(100, 49760), game.Player.Pos);
                Assert.Equal(2, game.Menu.NumberOfStagesAvaiblile);
                Assert.True(File.Exists(Path.Combine(run.Storage.Path, "profile", Environment.UserName + ".sav")));

                // At Y 37000, two Downs and Enter return to the menu: 3 stages unlock, and 20
                // frames later the board lists the lower-cased user name with 49760 - 37000 =
                // 12760.
                run.Frames(130);
                game.Player.Pos = new Vector2(250, 37000);
                run.Frames(2);
                run.Press(Keys.Escape);
                run.Press(Keys.Down);
                run.Press(Keys.Down);
                run.Press(Keys.Enter);
                Assert.False(game.Game_Mode);
                Assert.Equal(3, game.Menu.NumberOfStagesAvaiblile);
                run.Frames(20);
                Assert.Contains(game.LeaderBoard.LevelScores["lvl1"].Scores, s => s.Name == Environment.UserName.ToLower() && s.Score == 49760 - 37000);
            }
        }

        [Fact]
        public void Practice_opens_after_a_game_over_moves_the_start_and_plays_from_it()
        {
            using (GameRun run = new GameRun())
            {
                Game1 game = run.Game;
                // The pad is made after the game has started SDL, so the stick can be moved below.
                VirtualPad pad = new VirtualPad();
                run.StartClimb();
                // A best of 40000 and a death with no lives lead to the game-over menu.
                game.PersonalBest = 40000;
                game.Player.Helth = -1;
                run.Frames(2);
                // Up then Enter there opens practice with its editor showing.
                run.Press(Keys.Up);
                run.Press(Keys.Enter);
                Assert.True(game.PraticeMode);
                Assert.True(game.PraticeModeEditor);
                // The marker is kept in tile units; play from it starts at the marker times 50.
                Vector2 start = game.PraticeStartPos;

                // W moves up a row, each D a column right, and Shift+W ten rows up: (2, -11) in
                // all.
                run.Press(Keys.W);
                run.Press(Keys.D);
                run.Press(Keys.D);
                run.Press(Keys.LeftShift, Keys.W);
                Assert.Equal(start + new Vector2(2, -11), game.PraticeStartPos);
                run.Press(Keys.S);
                Assert.Equal(start + new Vector2(2, -10), game.PraticeStartPos);
                // Shift moves ten rows, but not past the bottom row.
                run.Press(Keys.LeftShift, Keys.S);
                // Two Shift+S from -10 would reach +10, but Y stops at start.Y + 1, the bottom
                // row.
                run.Press(Keys.LeftShift, Keys.S);
                Assert.Equal(start.Y + 1, game.PraticeStartPos.Y);
                // From there Shift+W (-10) and W (-1) bring it to start.Y - 10, back at (2, -10).
                run.Press(Keys.LeftShift, Keys.W);
                run.Press(Keys.W);
                Assert.Equal(start + new Vector2(2, -10), game.PraticeStartPos);

                // The stick, like W, stops at the personal best.
                game.PersonalBest = (start.Y - 15) * 50;
                // The stick is held full up for 20 frames and then centred; the marker must stop
                // 15 or 16 rows up.
                pad.LeftStickY(-32768);
                run.Frames(20);
                pad.LeftStickY(0);
                run.Frames(1);
                Assert.InRange(game.PraticeStartPos.Y, start.Y - 16, start.Y - 15);

                // Only the health pack below the start is left: it gives health, not energy.
                game.GameUpgades.RemoveAll(u => u.type == 1);
                // T plays from the marker: the robot lands at marker * 50 plus 10 down, the
                // remaining pack raises MaxHelth to 110, and MaxEnergy stays 0.
                run.Press(Keys.T);
                Assert.False(game.PraticeModeEditor);
                Assert.Equal(game.PraticeStartPos * 50 + new Vector2(0, 10), game.Player.Pos);
                Assert.Equal(110, game.Player.MaxHelth);
                Assert.Equal(0, game.Player.MaxEnergy);

                // A death in practice goes back to the editor rather than to game over.
                run.Frames(130);
                game.Player.Helth = -1;
                run.Frames(2);
                Assert.True(game.PraticeModeEditor);

                // Retry outside the practice editor starts at the marker, in world units.
                game.PraticeModeEditor = false;
                // Escape, Down and Enter are the retry from the pause menu test.
                run.Press(Keys.Escape);
                run.Press(Keys.Down);
                run.Press(Keys.Enter);
                Assert.Equal(game.PraticeStartPos * 50 + new Vector2(0, 10), game.Player.Pos);
            }
        }

        [Fact]
        public void Reaching_the_top_fades_to_white_and_rolls_the_credits()
        {
            using (GameRun run = new GameRun(pad: true))
            {
                Game1 game = run.Game;
                run.StartClimb();
                // Y 60 is near the top, and two frames set CompleatedGame.
                game.Player.Pos = new Vector2(300, 60);
                run.Frames(2);
                Assert.True(game.CompleatedGame);
                // After 160 frames the pixel at (640, 700), near the bottom centre, must be pure
                // white.
                run.Frames(160);
                Color[] pixel = new Color[1];
                game.GraphicsDevice.GetBackBufferData(new Rectangle(640, 700, 1, 1), pixel, 0, 1);
                Assert.Equal(Color.White, pixel[0]);

                // The expected score is the height climbed, 49760 minus the integer part of the
                // top reached, plus the score earned on the way.
                float top = game.CurrentHighestPoint, score = 49760 - (int)top + game.CurrentScore;
                // Enter leaves the credits for the in-game menu, which must still show 10 frames
                // later; two Downs and Enter return to the menu as in the pause test.
                run.Press(Keys.Enter);
                Assert.False(game.CompleatedGame);
                Assert.True(game.InGameMenu);
                run.Frames(10);
                Assert.True(game.InGameMenu);
                run.Press(Keys.Down);
                run.Press(Keys.Down);
                run.Press(Keys.Enter);
                Assert.False(game.Game_Mode);
                Assert.False(game.CompleatedGame);
                Assert.Equal(top, game.PersonalBest);
                run.Frames(20);
                Assert.Contains(game.LeaderBoard.LevelScores["lvl1"].Scores, s => s.Score == score);
            }
        }

        [Fact]
        public void The_editor_paints_a_tile_saves_the_level_and_loads_it_back()
        {
            // The editor's save must write over this file, so its bytes are kept and written back
            // in finally.
            string level = Path.Combine("Content", "Level.lvl");
            byte[] shipped = File.ReadAllBytes(level);
            try
            {
                using (GameRun run = new GameRun())
                {
                    Game1 game = run.Game;
                    run.Claim();
                    // L opens the editor from the menu after the claim.
                    run.Press(Keys.L);
                    Assert.True(game.Editor_Mode);
                    run.Press(Keys.Down);
                    run.Press(Keys.Down);
                    // Painting texture index 3 reads back after the reload as Type 4.
                    game.Tiles[5, 10].ChangeTexture(3, game.TileTextures);

                    run.Press(Keys.LeftControl, Keys.S);
                    // The tile is cleared before Ctrl+L, so only the saved file can restore its
                    // type; its neighbour (0, 10) must still be type 1.
                    game.Tiles[5, 10].ChangeTexture(0, game.TileTextures);
                    run.Press(Keys.LeftControl, Keys.L);
                    Assert.Equal(4, game.Tiles[5, 10].Type);
                    Assert.Equal(1, game.Tiles[0, 10].Type);

                    // T leaves the editor into play.
                    run.Press(Keys.T);
                    Assert.True(game.Game_Mode);
                }
            }
            finally
            {
                File.WriteAllBytes(level, shipped);
            }
        }

        [Fact]
        public void Music_plays_the_chosen_list_and_pauses_resumes_and_changes_volume()
        {
            using (GameRun run = new GameRun())
            {
                Game1 game = run.Game;
                // Forty frames after start, the menu song must be active.
                run.Frames(40);
                Assert.Equal(MediaState.Playing, MediaPlayer.State);
                Assert.Same(game.Content.Load<Song>(@"audio\music\menu"), MediaPlayer.Queue.ActiveSong);

                // The "lift" list plays the "in game2" song.
                game.GameMusic.ChangePlayList("lift");
                run.Frames(40);
                Assert.Same(game.Content.Load<Song>(@"audio\music\in game2"), MediaPlayer.Queue.ActiveSong);

                game.GameMusic.Pause();
                Assert.Equal(MediaState.Paused, MediaPlayer.State);
                game.GameMusic.Resume();
                Assert.Equal(MediaState.Playing, MediaPlayer.State);
                // A volume of 1.5 is held at 1.
                game.GameMusic.ChangeVolume(1.5f);
                Assert.Equal(1f, MediaPlayer.Volume);
            }
        }

        [Fact]
        public void Rumble_is_scaled_by_the_force_feedback_option_and_times_out()
        {
            using (GameRun run = new GameRun())
            {
                VirtualPad pad = new VirtualPad();
                // The pad is attached after start, and 70 frames sign in the profile that rumble
                // goes through.
                run.Frames(70);
                ProfileHandlerClass player = run.Game.PlayerOne;
                player.RumbleStrenth = 0.5f;
                // With strength 0.5, 0.8 becomes 0.4; the second call with the same values leaves
                // it at 0.4 rather than adding.
                player.SetLRumble(0.8f, 100);
                player.SetLRumble(0.8f, 100);
                Assert.Equal(0.4f, Field(player, "Rumble_Large_Amount"));
                // The large motor is the pad's left, low-frequency one.
                Assert.Equal((ushort)(65535 * 0.4f), pad.Large);
                Assert.Equal(0, pad.Small);

                player.SetSRumble(0.6f, 50, false);
                // The first call sets 0.6 * 0.5 = 0.3, and the later call with 1 leaves the small
                // motor at 0.3.
                player.SetSRumble(1f, 50);
                Assert.Equal(0.3f, Field(player, "Rumble_Small_Amount"));
                Assert.Equal((ushort)(65535 * 0.3f), pad.Small);

                // Twelve frames let both durations run out, after which the fields and both motors
                // must read 0.
                run.Frames(12);
                Assert.Equal(0f, Field(player, "Rumble_Large_Amount"));
                Assert.Equal(0f, Field(player, "Rumble_Small_Amount"));
                Assert.Equal(0, pad.Large + pad.Small);
            }
        }

        /// <summary>
        /// Reads a private float field by reflection; the cast throws if the field holds another
        /// type.
        /// </summary>
        static float Field(object owner, string name)
        {
            return (float)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        [Fact]
        public void Screen_transitions_fade_to_and_from_a_colour()
        {
            using (GameRun run = new GameRun())
            {
                Game1 game = run.Game;
                // A fade to red over 100 must fill the centre pixel with red after 10 frames.
                game.GameTransistions.FadeTo(Color.Red, 100);
                run.Frames(10);
                Assert.Equal(Color.Red, Pixel(game));
                // Two frames into a fade from red over 1000 the pixel is still mostly red (R over
                // 200, G under 60); after 70 more it is no longer pure red.
                game.GameTransistions.FadeFrom(Color.Red, 1000);
                run.Frames(2);
                Color fading = Pixel(game);
                Assert.True(fading.R > 200 && fading.G < 60);
                run.Frames(70);
                Assert.NotEqual(Color.Red, Pixel(game));
            }
        }

        /// <summary>
        /// Reads the centre pixel, (640, 360) of the 1280 by 720 back buffer.
        /// </summary>
        static Color Pixel(Game1 game)
        {
            Color[] pixel = new Color[1];
            game.GraphicsDevice.GetBackBufferData(new Rectangle(640, 360, 1, 1), pixel, 0, 1);
            return pixel[0];
        }
    }
}
