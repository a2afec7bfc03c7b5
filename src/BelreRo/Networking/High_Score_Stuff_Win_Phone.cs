using System;
using System.Collections.Generic;

namespace BelreRo.Networking
{
    /// <summary>
    /// Stores Singale Highscore
    /// </summary>
    public class HighScore
    {
        /// <summary>
        /// Username
        /// </summary>
        public string Name;
        /// <summary>
        /// Score
        /// </summary>
        public double Score;
        /// <summary>
        /// Should this score be share in leaderboard
        /// </summary>
        public bool Share;
        /// <summary>
        /// Date of score
        /// </summary>
        public DateTime Date; //remeber to covert to FileTime value when squirting over network
        /// <summary>
        /// (server auto key) used to refrence score when playerid is refrenced
        /// </summary>
        public string PrimaryKey;
        /// <summary>
        /// (Server Auto Delere) used to delete all scores when -1001 is sent
        /// </summary>
        public bool DeleteScore;
        /// <summary>
        /// (local) so my code know if its a new score
        /// </summary>
        public bool New;
        /// <summary>
        /// Score defaults to 0 and Date to DateTime.MinValue.
        /// </summary>
        public HighScore()
        {
            Name = "";
            PrimaryKey = "";
        }
    }

    /// <summary>
    /// Stores Level and Highscore information
    /// </summary>
    public class HighScoreLevel : HighScore
    {
        public string Level;
        public HighScoreLevel()
            : base()
        {

        }
    }

    /// <summary>
    /// Stores Level and Highscore information
    /// </summary>
    public class LevelScoreCollection
    {
        /// <summary>
        /// Max Number of Scores to store (local)
        /// </summary>
        public int MaxNumberOfScores;//Local
        /// <summary>
        /// All the scores list
        /// </summary>
        public List<HighScore> Scores;
        /// <summary>
        /// Holds how the Scores are currently order (local)
        /// </summary>
        public Sort_By_Category SortBy = Sort_By_Category.Score_Descending;
        /// <summary>
        /// (local/server public variable) server decides if more than 1 score per name if its stored
        /// </summary>
        public bool AllowMoreThanOneScorePerUser;
        public LevelScoreCollection()
        {
            // Default cap of 50 local scores.
            MaxNumberOfScores = 50;
            Scores = new List<HighScore>();
            SortBy = Sort_By_Category.Score_Descending;
        }
    }
}
