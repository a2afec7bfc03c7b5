/*
 * Checks that ScoreBoard instances exchange level scores over a network session. Two boards, one
 * per signed-in gamer, are driven by repeated Update(500) calls: the first runs alone until it
 * hosts, then both run until each holds the other's scores in score order. A second round adds one
 * score and shows that nothing already shared arrives twice. A further test shows that a gamer
 * whose sign-in passes false creates no session that a search can find, and the last writes
 * Packet_Score records to a PacketWriter and reads them back through a PacketReader.
 */
using System;
using System.IO;
using System.Linq;
using BelreRo.Networking;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;
using Xunit;

namespace Robot_2.Tests
{
    /// <summary>Scores shared between boards over a network session.</summary>
    public class NetworkTests
    {
        /// <summary>
        /// Builds a board with file saving and loading turned off, so tests leave no score files,
        /// and with network mode on for the given player.
        /// </summary>
        static ScoreBoard Board(PlayerIndex player)
        {
            ScoreBoard board = new ScoreBoard(false, new ContentManager(new GameServiceContainer(), "Content"), null);
            board.AllowSavingLoading = false;
            board.NetworkMode = true;
            board.ControlingPlayer = player;
            return board;
        }

        [Fact]
        public void Two_boards_find_each_other_and_each_ends_with_both_scores()
        {
            // Both gamers sign in with the third argument true; the test below passes false and
            // sees no session.
            Gamer.SignedInGamers.SignIn(new SignedInGamer("Ann", PlayerIndex.One, true));
            Gamer.SignedInGamers.SignIn(new SignedInGamer("Bob", PlayerIndex.Two, true));
            try
            {
                ScoreBoard host = Board(PlayerIndex.One);
                ScoreBoard guest = Board(PlayerIndex.Two);
                host.Add_Score("Ann", 10, "lvl1");
                guest.Add_Score("Bob", 20, "lvl1");
                // This score is added with false and never reaches the host: only the guest's
                // final list has "cid".
                guest.Add_Score("Cid", 5, "lvl1", false);
                string[] many = Enumerable.Range(0, 41).Select(i => "p" + i).ToArray(); // with Bob, more than a packet's 30
                for (int i = 0; i < many.Length; i++)
                    guest.Add_Score(many[i], 100 + i, "lvl1");

                // The host looks first and, finding nobody, hosts; the guest then finds and joins it.
                for (int i = 0; i < 45; i++)
                    host.Update(500);
                // This stops once the host has 43 scores (41 generated, the guest's, its own) and
                // the guest 44 (the same plus its local one), or after 200 rounds.
                for (int i = 0; i < 200 && (host.LevelScores["lvl1"].Scores.Count < 43 || guest.LevelScores["lvl1"].Scores.Count < 44); i++)
                {
                    host.Update(500);
                    guest.Update(500);
                }

                // The expected order runs best first with names lower-cased: p40 to p0 (scores 140
                // down to 100), then bob 20, ann 10, and cid 5 on the guest only.
                string[] shared = many.Reverse().Append("bob").ToArray();
                Assert.Equal(shared.Append("ann"), host.LevelScores["lvl1"].Scores.Select(s => s.Name));
                Assert.Equal(shared.Append("ann").Append("cid"), guest.LevelScores["lvl1"].Scores.Select(s => s.Name));

                // A later session, once the guest may join the same host again (five minutes on),
                // brings the new score and none of the old ones a second time.
                host.Levels["lvl1"].AllowMoreThanOneScorePerUser = true;
                // Both boards get the same setting before the second session.
                guest.Levels["lvl1"].AllowMoreThanOneScorePerUser = true;
                // A score of 15 places "dan" between bob's 20 and ann's 10.
                guest.Add_Score("Dan", 15, "lvl1");
                for (int i = 0; i < 45; i++)
                    host.Update(500);
                // A fixed 800 rounds run instead of a count check, because the exact lists
                // asserted below must also show that no duplicate arrived during all of them.
                for (int i = 0; i < 800; i++)
                {
                    host.Update(500);
                    guest.Update(500);
                }
                Assert.Equal(shared.Append("dan").Append("ann"), host.LevelScores["lvl1"].Scores.Select(s => s.Name));
                Assert.Equal(shared.Append("dan").Append("ann").Append("cid"), guest.LevelScores["lvl1"].Scores.Select(s => s.Name));
            }
            finally
            {
                Gamer.SignedInGamers.SignOut(PlayerIndex.One);
                Gamer.SignedInGamers.SignOut(PlayerIndex.Two);
            }
        }

        [Fact]
        public void Without_a_live_profile_no_session_is_made()
        {
            // The third argument is false here, and 60 updates, more than the 45 that let the
            // first test host, are run.
            Gamer.SignedInGamers.SignIn(new SignedInGamer("Ann", PlayerIndex.One, false));
            try
            {
                ScoreBoard board = Board(PlayerIndex.One);
                for (int i = 0; i < 60; i++)
                    board.Update(500);
                // A search for player-match sessions with one local gamer must find nothing.
                AvailableNetworkSessionCollection found = NetworkSession.EndFind(NetworkSession.BeginFind(NetworkSessionType.PlayerMatch, 1, null, null, null));
                Assert.Empty(found);
            }
            finally
            {
                Gamer.SignedInGamers.SignOut(PlayerIndex.One);
            }
        }

        [Fact]
        public void A_score_packet_reads_back_what_was_written_and_ends_at_the_end_marker()
        {
            // The date carries milliseconds, so the equality below proves it comes back at full
            // precision.
            DateTime date = new DateTime(2010, 5, 6, 7, 8, 9, 123);
            PacketWriter writer = new PacketWriter();
            // A score with no date cannot go as a file time: it is left out, not half written.
            Packet_Score undated = new Packet_Score() { _Type = Date_Type.Score, Level = "lvl1" };
            undated.Score.Name = "old";
            // The undated record is written first, yet the first read returns the dated one, so
            // nothing of it reached the stream.
            undated.Write(ref writer);
            Packet_Score written = new Packet_Score() { _Type = Date_Type.Score, Level = "lvl1" };
            written.Score.Name = "ann";
            written.Score.PrimaryKey = "key";
            written.Score.Score = 4321;
            written.Score.Date = date;
            written.Score.DeleteScore = true;
            written.Write(ref writer);
            Packet_Score end = new Packet_Score() { _Type = Date_Type.EndOfDate };
            end.Write(ref writer);

            PacketReader reader = new PacketReader();
            // The writer's bytes are copied into the reader's stream, which is rewound before
            // reading.
            reader.BaseStream.Write(((MemoryStream)writer.BaseStream).ToArray());
            reader.BaseStream.Position = 0;
            Packet_Score read = new Packet_Score();
            read.Read(ref reader);
            Assert.Equal(Date_Type.Score, read._Type);
            Assert.Equal("lvl1", read.Level);
            Assert.Equal(date, read.Score.Date);
            Assert.True(read.Score.DeleteScore);
            Assert.Equal("ann", read.Score.Name);
            Assert.Equal("key", read.Score.PrimaryKey);
            Assert.Equal(4321, read.Score.Score);

            read.Read(ref reader);
            Assert.Equal(Date_Type.EndOfDate, read._Type);
            // Reading again after the end marker still reports EndOfDate rather than throwing.
            read.Read(ref reader);
            Assert.Equal(Date_Type.EndOfDate, read._Type);
        }
    }
}
