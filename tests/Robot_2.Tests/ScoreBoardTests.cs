/*
 * Exercises ScoreBoard through its public calls: Add_Score, DeleteScore and ClearScores only queue
 * work, and the results show up in Levels and LevelScores after a later Update. The tests check
 * per-level sort order, one score per case-folded name, the fifty-entry cap, intake on the board's
 * own thread, deletion, and saving and loading through a storage folder or a default score file.
 * Parallel test runs are turned off for the assembly, which matters because several tests in both
 * files set the static StorageDevice.Folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Serialization;
using System.Collections.Generic;
using BelreRo.Networking;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Storage;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Robot_2.Tests
{
    public class ScoreBoardTests
    {
        /// <summary>
        /// Builds a board without its own thread (first argument false), so each Update does the
        /// work inline; saving and loading stay off unless a test passes saving, and contentRoot is
        /// where a default score file would be looked for.
        /// </summary>
        static ScoreBoard Board(string contentRoot = "Content", bool saving = false)
        {
            ScoreBoard board = new ScoreBoard(false, new ContentManager(new GameServiceContainer(), contentRoot), null);
            board.AllowSavingLoading = saving;
            return board;
        }

        /// <summary>
        /// Lists lvl1 as "name:score"; the assertions expect names stored lowercased, so "Ann"
        /// reads back as "ann".
        /// </summary>
        static string[] Names(ScoreBoard board)
        {
            return board.LevelScores["lvl1"].Scores.Select(s => s.Name + ":" + s.Score).ToArray();
        }

        [Theory]
        [InlineData(Sort_By_Category.Name_Ascending, "ann:30,bob:20,cat:10")]
        [InlineData(Sort_By_Category.Name_Descending, "cat:10,bob:20,ann:30")]
        [InlineData(Sort_By_Category.Score_Ascending, "cat:10,bob:20,ann:30")]
        [InlineData(Sort_By_Category.Score_Descending, "ann:30,bob:20,cat:10")]
        public void Scores_are_sorted_in_the_level_order(Sort_By_Category order, string expected)
        {
            ScoreBoard board = Board();
            board.Add_Score("Bob", 20, "lvl1");
            // Bob is committed here under the old order before SortBy changes, so the second
            // Update must re-sort entries already held, not just place the new ones; with
            // Score_Ascending that gives cat:10, bob:20, ann:30.
            board.Update(16);
            board.Levels["lvl1"].SortBy = order;
            board.Add_Score("Cat", 10, "lvl1");
            board.Add_Score("Ann", 30, "lvl1");
            board.Update(16);

            Assert.Equal(expected, string.Join(",", Names(board)));
        }

        [Fact]
        public void One_score_per_name_keeps_the_best_unless_more_are_allowed()
        {
            // "Ann" and "ANN" count as the same player, so only the higher 50 is kept; Bob's 5 is
            // dropped for 6 before the flag is set, and after it 7 is added beside 6, listed
            // highest first.
            ScoreBoard board = Board();
            board.Add_Score("Ann", 30, "lvl1");
            board.Add_Score("ANN", 50, "lvl1");
            board.Add_Score("Bob", 5, "lvl2");
            board.Add_Score("Bob", 6, "lvl2");
            board.Update(16);
            board.Levels["lvl2"].AllowMoreThanOneScorePerUser = true;
            board.Add_Score("Bob", 7, "lvl2");
            board.Update(16);

            Assert.Equal(new[] { "ann:50" }, Names(board));
            Assert.Equal(new double[] { 7, 6 }, board.LevelScores["lvl2"].Scores.Select(s => s.Score));
        }

        [Fact]
        public void At_most_fifty_scores_are_kept()
        {
            ScoreBoard board = Board();
            // Sixty scores of 1 to 60 under the default highest-first order leave the top fifty,
            // 60 down to 11.
            for (int i = 1; i <= 60; i++)
                board.Add_Score("player" + i, i, "lvl1");
            board.Update(16);

            Assert.Equal(50, board.LevelScores["lvl1"].Scores.Count);
            Assert.Equal(60, board.LevelScores["lvl1"].Scores.First().Score);
            Assert.Equal(11, board.LevelScores["lvl1"].Scores.Last().Score);
        }

        [Fact]
        public void Scores_added_while_the_board_thread_takes_them_are_all_kept()
        {
            // As in the game: the board runs on its own thread, and scores come in between frames.
            ScoreBoard board = new ScoreBoard(true, new ContentManager(new GameServiceContainer(), "Content"), null);
            board.AllowSavingLoading = false;
            // Each add is followed by an Update and a short spin so new scores arrive while the
            // board thread may be taking earlier ones; none may be lost, so the kept fifty must be
            // 19999 down to 19950.
            for (int i = 0; i < 20000; i++)
            {
                board.Add_Score("player" + i, i, "lvl1");
                board.Update(16);
                Thread.SpinWait(2000);
            }
            // Waits up to about five seconds for the queue to drain, then a further half second so
            // the last batch taken from the queue is also applied before the asserts.
            for (int i = 0; i < 500 && board.Scores_To_Be_Added > 0; i++)
                Thread.Sleep(10);
            Thread.Sleep(500);
            board.UnloadContent();

            Assert.Equal(0, board.Scores_To_Be_Added);
            Assert.Equal(Enumerable.Range(19950, 50).Reverse().Select(i => (double)i), board.LevelScores["lvl1"].Scores.Select(s => s.Score));
        }

        [Fact]
        public void DeleteScore_removes_the_named_score_and_ClearScores_removes_all()
        {
            ScoreBoard board = Board();
            board.Add_Score("Ann", 30, "lvl1");
            board.Add_Score("Bob", 20, "lvl1");
            board.Update(16);

            // A delete matches on name and exact score: bob holds 20, so asking for 21 removes
            // nothing.
            board.DeleteScore("lvl1", "bob", 21);
            board.Update(16);
            Assert.Equal(new[] { "ann:30", "bob:20" }, Names(board));

            board.DeleteScore("lvl1", "bob", 20);
            board.Update(16);
            Assert.Equal(new[] { "ann:30" }, Names(board));

            // ClearScores drops the level settings as well as the scores.
            board.ClearScores();
            board.Update(16);
            Assert.Empty(board.Levels);
            Assert.Empty(board.LevelScores);
        }

        [Fact]
        public void Scores_are_saved_to_the_storage_container_and_read_back()
        {
            using (TempFolder folder = new TempFolder())
            {
                // Points the static device folder at the temp folder, and the Begin/End selector
                // pair returns a device rooted there.
                StorageDevice.Folder = folder.Path;
                StorageDevice device = StorageDevice.EndShowSelector(StorageDevice.BeginShowSelector(null, null));

                ScoreBoard first = Board(saving: true);
                first.HardDisk = device;
                first.Add_Score("Ann", 30, "lvl1");
                // The fourth argument false comes back as Share false on the reloaded entry.
                first.Add_Score("Bob", 20, "lvl1", false);
                first.Update(16);
                // The save happens during that Update, under HighScores inside the device folder.
                Assert.True(File.Exists(System.IO.Path.Combine(folder.Path, "HighScores", "Scores.dat")));

                ScoreBoard second = Board(saving: true);
                second.HardDisk = device;
                // The fresh board with the same device reads the file on its first Update.
                second.Update(16);

                Assert.Equal(new[] { "ann:30", "bob:20" }, Names(second));
                Assert.False(second.LevelScores["lvl1"].Scores[1].Share);
            }
        }

        [Fact]
        public void Without_a_storage_device_the_default_score_file_is_read()
        {
            using (TempFolder folder = new TempFolder())
            {
                // Writes Scores.dat and an empty BadScores.dat as XML lists of HighScoreLevel into
                // the folder used as the content root; with no HardDisk set, the board reads these
                // and sets DefaltScoresLoaded.
                XmlSerializer serializer = new XmlSerializer(typeof(List<HighScoreLevel>));
                using (Stream file = File.Create(System.IO.Path.Combine(folder.Path, "Scores.dat")))
                    serializer.Serialize(file, new List<HighScoreLevel> { new HighScoreLevel { Name = "dev", Score = 99, Level = "lvl1" } });
                using (Stream file = File.Create(System.IO.Path.Combine(folder.Path, "BadScores.dat")))
                    serializer.Serialize(file, new List<HighScoreLevel>());

                ScoreBoard board = Board(folder.Path, saving: true);
                board.Update(16);

                Assert.True(board.DefaltScoresLoaded);
                Assert.Equal(new[] { "dev:99" }, Names(board));
            }
        }
    }

    /// <summary>
    /// Gives each test its own uniquely named temp directory and deletes it, with its contents, on
    /// Dispose.
    /// </summary>
    sealed class TempFolder : IDisposable
    {
        public readonly string Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "robot2-" + Guid.NewGuid().ToString("N"));

        public TempFolder()
        {
            Directory.CreateDirectory(Path);
        }

        public void Dispose()
        {
            Directory.Delete(Path, true);
        }
    }
}
