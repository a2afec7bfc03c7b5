/*
 * Keeps per-level high-score tables, stores them through an XNA storage container (or reads a
 * default copy from the content folder) and, in network mode, swaps scores with other players over
 * a PlayerMatch session. New and received scores enter a locked queue. Each update pass runs
 * inline or on a worker thread woken by an event. A pass merges that queue into Levels, then
 * loads, sorts, saves and drives the network state machine in that order, and it skips everything
 * while an asynchronous container operation holds _Busy. Sort orders each level, applies deletions
 * recorded in RemoveList by PrimaryKey, trims duplicates and overflow, and copies the result into
 * LevelScores for readers. Deletions are kept in RemoveList, saved beside the scores and sent to
 * peers, so a removed score stays removed when it comes back from a file or another player.
 */
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using System.Xml.Serialization;
using System.IO;
using System.Collections.Generic;
using System;
using System.Diagnostics;
using System.Linq;
using Robot_2;




namespace BelreRo.Networking
{
    /// <summary>
    /// One instance owns both dictionaries, the pending queue and the network session. Its flags
    /// (LoadSoon, SortScores, SaveSoon, _Busy) are raised by public calls and callbacks but acted
    /// on only inside ScoreBoardUpdate.
    /// </summary>
    public class ScoreBoard
    {
        //this class saves the following information
        // level
        // player
        // score

        // There are two modes:

        // 1st their are the local scores that are stored on the local hard disk
        // when in network mode all scores that are new are sent out the the other players on the network
        // and scores recived from the other network players are added to the local server


        // the score class has organized it's information by lvl categories

        // for example  if you have 4 levels then you have 4 categories store 
        // in a dictionary 


        // Pointer to monitor wich user controls the game play.
        public PlayerIndex ControlingPlayer;

        /// <summary>
        /// returns how many score are left to be added
        /// </summary>
        public int Scores_To_Be_Added { get { return Scores_To_Add.Count; } }

        /// <summary>
        /// writes out all scores to be a high score class
        /// insures that the original is not passed by referance to avoid over writting 
        /// where you are writing the score
        /// </summary>
        public Dictionary<string, LevelScoreCollection> Levels = new Dictionary<string, LevelScoreCollection>();
        /// <summary>
        /// for reading only purposes
        /// </summary>
        public Dictionary<string, LevelScoreCollection> LevelScores = new Dictionary<string, LevelScoreCollection>();
        /// <summary>
        /// to clear all scores use the method ClearScores()
        /// </summary>
        private bool ClearAllScores = false;

        /// <summary>
        /// Minimum NetworkTime that must build up before UpdateNetwork acts. The failure paths
        /// reset NetworkTime to 0, so each failed find, join or create waits this long again before
        /// the next attempt. Units are those of the Dt passed to Update.
        /// </summary>
        const float CoolOff = 20000;

        /// <summary>
        /// Deleted scores, kept across runs in RemoveFileName and sent to peers. Sort flags any
        /// score in Levels whose PrimaryKey appears here, so a deleted score that comes back from a
        /// file or another player is dropped again.
        /// </summary>
        List<HighScoreLevel> RemoveList = new List<HighScoreLevel>();

        /// <summary>
        /// Wakes the worker thread once per Update. Because it resets itself, several Set calls
        /// made while the worker is still busy release only one more pass.
        /// </summary>
        AutoResetEvent _WaitOn = new AutoResetEvent(false);

        /// <summary>
        /// Checked at the end of each ScoreBoardUpdate; while it is false, UpdateNetwork never runs
        /// and NetworkTime does not grow.
        /// </summary>
        public bool NetworkMode = false;

        /// <summary>
        /// Chosen once in the constructor: true runs ScoreBoardUpdate on T, false runs it inside
        /// Update on the caller's thread.
        /// </summary>
        bool Run_On_New_Thread;
        /// <summary>
        /// Raised by adds, deletions and every sort. Save runs on a pass that sees it only once
        /// LoadSoon is false, and Save clears it even when no storage device is available.
        /// </summary>
        bool SaveSoon = false;
        /// <summary>
        /// Raised when Levels has changed; the next ScoreBoardUpdate runs Sort and then asks for a
        /// save.
        /// </summary>
        bool SortScores = false;
        /// <summary>
        /// Set only when LoadDefaltFile has read both the score file and the remove file from the
        /// content folder.
        /// </summary>
        public bool DefaltScoresLoaded = false;
        Game1 Parent;

        /// <summary>
        /// you can access this object directly for loading and saving to your own custom space
        /// that you can implement yourself.
        /// NOTE: when using this object it's best to call the XNA method
        /// Strorage device Requset

        /// There are three type of strings you must specify in order to get this object 
        /// to read anything in custom areas
        /// 1st is the score file name
        /// 2nd is the remove file name
        /// 3rd is the container name

        /// </summary>
        public StorageDevice HardDisk = null;

        /// <summary>
        /// Pending scores from Add_Score and from network packets. Enqueue and Dequeue take a lock
        /// on the queue itself, because Add_Score can run on the game thread while ScoreBoardUpdate
        /// runs on T.
        /// </summary>
        Queue<HighScoreLevel> Scores_To_Add = new Queue<HighScoreLevel>();

        /// <summary>
        /// Starts true so the first ScoreBoardUpdate loads the stored scores. Save is held back
        /// until then, so an empty board never overwrites the saved file before it has been read.
        /// </summary>
        bool LoadSoon = true;


        /// <summary>
        /// These names are used both inside the storage container and under the content root for
        /// the default copy; OnSave only ever creates GhostDataFileName empty.
        /// </summary>
        string FileName = "Scores.dat";
        string RemoveFileName = "BadScores.dat";
        string ContainerName = "HighScores";
        string GhostDataFileName = "Ghosts.dat";
        /// <summary>
        /// When false, ScoreBoardUpdate neither loads nor saves, so the board lives only in memory
        /// and LoadSoon stays true.
        /// </summary>
        public bool AllowSavingLoading = true;
        
        
        /// <summary>
        /// Worker thread, created only when Run_On_New_Thread is true.
        /// </summary>
        Thread T;
        /// <summary>
        /// Read by ThreadUpdate's loop on T and set from UnloadContent on another thread, hence
        /// volatile.
        /// </summary>
        volatile bool Stopped = false;
        /// <summary>
        /// True from BeginOpenContainer until OnLoad or OnSave finishes. While it is set,
        /// ScoreBoardUpdate skips all work, including draining the queue and running the network.
        /// </summary>
        bool _Busy = false;
        bool RemoveBadScores = false;

        /// <summary>
        /// Captured from the ContentManager so LoadDefaltFile can open the shipped score files when
        /// no storage device is connected.
        /// </summary>
        string ContentRootDir = "";

        string GamerTag;
        string LastGamerTag;


        /// <summary>
        /// The worker is a background thread, so it does not keep the process alive. It does
        /// nothing until the first Update signals _WaitOn.
        /// </summary>
        public ScoreBoard(bool runonanewthread, ContentManager Content, Game1 theparent)
        {
            this.Parent = theparent;


            ContentRootDir = Content.RootDirectory;
            Run_On_New_Thread = runonanewthread;

            if(Run_On_New_Thread)
            {
                 T = new Thread(new ThreadStart(ThreadUpdate));
                T.IsBackground = true;
                T.Start();
            }

           
        }

        public void UnloadContent()
        {
            if (T != null)
            {
                // Thread.Abort is not supported on .NET: the thread's loop ends once Stopped is set.
                Stopped = true;
                // The worker sits blocked in WaitOne, so it must be woken once to see Stopped and
                // leave its loop; it runs one more ScoreBoardUpdate before it checks the flag.
                _WaitOn.Set();
            }
        }

        /// <summary>
        /// Call once per game frame. Dt is kept in dt for UpdateNetwork's timers. With a worker
        /// thread this only signals it and returns, and the pass runs later on T.
        /// </summary>
        public void Update(float Dt)
        {
            dt = Dt;
           
                if (Run_On_New_Thread)
                {
                    _WaitOn.Set();
                }
                else
                {
                    ScoreBoardUpdate();
                }
            
                
        }

        /// <summary>
        /// adds a score to the calcuating score list
        /// </summary>
        /// <param name="Name">The high scorers name</param>
        /// <param name="Score">their high score</param>
        /// <param name="Level_Name">the level name</param>
        public void Add_Score(string Name, float Score, string Level_Name)
        {
            // The entry is only queued here. Levels, LevelScores and the saved file change on a
            // later ScoreBoardUpdate, and not at all while the network status is InSession.
            HighScoreLevel Score_To_Add = new HighScoreLevel();
            Score_To_Add.Name = Name;
            Score_To_Add.Score = Score;
            Score_To_Add.Share = true; // defalt share option is to true
            Score_To_Add.Date = DateTime.Now;
            // The key joins the local time text with the name, and the default DateTime text stops
            // at whole seconds. Two adds for the same name in the same second therefore share a
            // key and are seen as one score by RemoveList and by the receive check in
            // UpdateNetwork.
            Score_To_Add.PrimaryKey = DateTime.Now.ToString() + Score_To_Add.Name;
            Score_To_Add.Level = Level_Name;
            Score_To_Add.DeleteScore = false;
            lock (Scores_To_Add) Scores_To_Add.Enqueue(Score_To_Add);
        }
        /// <summary>
        /// adds a score to the calcuating score list
        /// </summary>
        /// <param name="Name">The high scorers name</param>
        /// <param name="Score">their high score</param>
        /// <param name="Level_Name">the level name</param>
        /// <param name="share">determines whether or not to share to the network or not default is true</param>
        public void Add_Score(string Name, float Score, string Level_Name, bool share)
        {
            // Same as the three-argument form except for Share, which decides whether
            // UpdateNetwork includes this score when it sends. The score is queued here, not
            // applied.
            HighScoreLevel Score_To_Add = new HighScoreLevel();
            Score_To_Add.Name = Name;
            Score_To_Add.Score = Score;
            Score_To_Add.Share = share;
            Score_To_Add.Date = DateTime.Now;
            Score_To_Add.PrimaryKey = DateTime.Now.ToString() + Score_To_Add.Name;
            Score_To_Add.Level = Level_Name;
            Score_To_Add.DeleteScore = false;
            lock (Scores_To_Add) Scores_To_Add.Enqueue(Score_To_Add);
        }


        /// <summary>
        /// Marks scores rather than removing them. Every entry in lvl whose name and score both
        /// match is flagged DeleteScore. The next Sort copies each flagged entry into RemoveList by
        /// its PrimaryKey before dropping it, so the deletion is saved and sent to peers. Scores
        /// merged from the queue or read by OnLoad have lowercased names, so name must match that
        /// form. An unknown lvl only raises the flags.
        /// </summary>
        public void DeleteScore(string lvl, string name, double score)
        {
            if (Levels.Keys.Contains(lvl))
            {
                for (int j = 0; j < Levels[lvl].Scores.Count; j++)
                {
                    // Score is compared with == after widening to double, so the argument must be
                    // the exact stored float value, such as one read back from LevelScores.
                    if (name == Levels[lvl].Scores[j].Name &&
                        score == Levels[lvl].Scores[j].Score)
                    {

                        HighScoreLevel Score_To_Remove = new HighScoreLevel();

                        Score_To_Remove.Level = lvl;
                        Score_To_Remove.Date = Levels[lvl].Scores[j].Date;
                        Score_To_Remove.DeleteScore = true;
                        Score_To_Remove.Name = Levels[lvl].Scores[j].Name;
                        Score_To_Remove.PrimaryKey = Levels[lvl].Scores[j].PrimaryKey;
                        Score_To_Remove.Score = Levels[lvl].Scores[j].Score;
                        Score_To_Remove.Share = Levels[lvl].Scores[j].Share;


                        Levels[lvl].Scores[j].DeleteScore = true;
                        
                        
                    }
                }
            }
            // Note seems odd that you can't delete the score and added it to a delete list of scores right then and there
            // but when in network mode, it's needed to remove it from all the players so it can make
            // sure all the scores are sorted properly.


            SortScores = true;
            SaveSoon = true;

        }
        /// <summary>
        /// WARNING: Only do this in extream cases since
        /// this method will remove all the scores from the system scores included
        /// </summary>
        public void ClearScores()
        {
            // The clear happens at the start of the next Sort, which then requests a save of the
            // empty board. RemoveList is not cleared, so recorded deletions survive.
            ClearAllScores = true;
            SortScores = true;

        }

        /// <summary>
        /// Adds new scores to the current and removes any more then the alloted amount
        /// sorts scores by type
        /// </summary>
        void Sort()
        {
           
            Stopwatch time = new Stopwatch();
            time.Start();
             // Scratch holder: the bubble sorts below swap field values between the two list
             // entries rather than swapping the entries themselves.
             HighScore temp;
             if (ClearAllScores)
             {
                 ClearAllScores = false;
                 Levels.Clear();
                 LevelScores.Clear();
             }
                  
            
            // Each level is bubble-sorted in place by its own SortBy: Count passes over adjacent
            // pairs, so n entries cost about n² comparisons.
            foreach (KeyValuePair<string, LevelScoreCollection> key in Levels)
            {

                temp = new HighScore();
                switch (key.Value.SortBy)
                {
                    case Sort_By_Category.Name_Ascending:
                    for (int i = 0; i < key.Value.Scores.Count; i++)
                    {
                        for (int j = 0; j < key.Value.Scores.Count - 1; j++)
                        {
                            // string.CompareTo uses the current culture. A positive result means
                            // entry j sorts after j+1, so the pair is swapped. Example: names b,
                            // a, c become a, b, c.
                            if (key.Value.Scores[j].Name.CompareTo(key.Value.Scores[j + 1].Name) > 0)
                            {
                                temp.Name = key.Value.Scores[j].Name;
                                temp.Score = key.Value.Scores[j].Score;
                                temp.Date = key.Value.Scores[j].Date;
                                temp.PrimaryKey = key.Value.Scores[j].PrimaryKey;
                                temp.Share = key.Value.Scores[j].Share;
                                temp.DeleteScore = key.Value.Scores[j].DeleteScore;

                                key.Value.Scores[j].Name = key.Value.Scores[j + 1].Name;
                                key.Value.Scores[j].Score = key.Value.Scores[j + 1].Score;
                                key.Value.Scores[j].Date = key.Value.Scores[j + 1].Date;
                                key.Value.Scores[j].PrimaryKey = key.Value.Scores[j + 1].PrimaryKey;
                                key.Value.Scores[j].Share = key.Value.Scores[j + 1].Share;
                                key.Value.Scores[j].DeleteScore = key.Value.Scores[j + 1].DeleteScore;


                                key.Value.Scores[j + 1].Name = temp.Name;
                                key.Value.Scores[j + 1].Score = temp.Score;
                                key.Value.Scores[j + 1].Date = temp.Date;
                                key.Value.Scores[j + 1].PrimaryKey = temp.PrimaryKey;
                                key.Value.Scores[j + 1].Share = temp.Share;
                                key.Value.Scores[j + 1].DeleteScore = temp.DeleteScore;
                            }
                        }
                    }

                    break;
                    case Sort_By_Category.Name_Descending:
                        for (int i = 0; i < key.Value.Scores.Count; i++)
                        {
                            for (int j = 0; j < key.Value.Scores.Count - 1; j++)
                            {
                                // Same as the ascending case with the test reversed, so larger
                                // names move toward the front.
                                if (key.Value.Scores[j].Name.CompareTo(key.Value.Scores[j + 1].Name) < 0)
                                {
                                    temp.Name = key.Value.Scores[j].Name;
                                    temp.Score = key.Value.Scores[j].Score;
                                    temp.Date = key.Value.Scores[j].Date;
                                    temp.PrimaryKey = key.Value.Scores[j].PrimaryKey;
                                    temp.Share = key.Value.Scores[j].Share;
                                    temp.DeleteScore = key.Value.Scores[j].DeleteScore;

                                    key.Value.Scores[j].Name = key.Value.Scores[j + 1].Name;
                                    key.Value.Scores[j].Score = key.Value.Scores[j + 1].Score;
                                    key.Value.Scores[j].Date = key.Value.Scores[j + 1].Date;
                                    key.Value.Scores[j].PrimaryKey = key.Value.Scores[j + 1].PrimaryKey;
                                    key.Value.Scores[j].Share = key.Value.Scores[j + 1].Share;
                                    key.Value.Scores[j].DeleteScore = key.Value.Scores[j + 1].DeleteScore;


                                    key.Value.Scores[j + 1].Name = temp.Name;
                                    key.Value.Scores[j + 1].Score = temp.Score;
                                    key.Value.Scores[j + 1].Date = temp.Date;
                                    key.Value.Scores[j + 1].PrimaryKey = temp.PrimaryKey;
                                    key.Value.Scores[j + 1].Share = temp.Share;
                                    key.Value.Scores[j + 1].DeleteScore = temp.DeleteScore;
                                }
                            }
                        }

                    break;
                    case Sort_By_Category.Score_Ascending:
                    for (int i = 0; i < key.Value.Scores.Count; i++)
                    {
                        for (int j = 0; j < key.Value.Scores.Count - 1; j++)
                        {
                            // The lowest score goes first. Example: 30, 10, 20 gives the first
                            // pass j=0 (30>10, swap to 10, 30, 20) and j=1 (30>20, swap to 10, 20,
                            // 30).
                            if (key.Value.Scores[j].Score > key.Value.Scores[j + 1].Score)
                            {
                                temp.Name = key.Value.Scores[j].Name;
                                temp.Score = key.Value.Scores[j].Score;
                                temp.Date = key.Value.Scores[j].Date;
                                temp.PrimaryKey = key.Value.Scores[j].PrimaryKey;
                                temp.Share = key.Value.Scores[j].Share;
                                temp.DeleteScore = key.Value.Scores[j].DeleteScore;

                                key.Value.Scores[j].Name = key.Value.Scores[j + 1].Name;
                                key.Value.Scores[j].Score = key.Value.Scores[j + 1].Score;
                                key.Value.Scores[j].Date = key.Value.Scores[j + 1].Date;
                                key.Value.Scores[j].PrimaryKey = key.Value.Scores[j + 1].PrimaryKey;
                                key.Value.Scores[j].Share = key.Value.Scores[j + 1].Share;
                                key.Value.Scores[j].DeleteScore = key.Value.Scores[j + 1].DeleteScore;


                                key.Value.Scores[j + 1].Name = temp.Name;
                                key.Value.Scores[j + 1].Score = temp.Score;
                                key.Value.Scores[j + 1].Date = temp.Date;
                                key.Value.Scores[j + 1].PrimaryKey = temp.PrimaryKey;
                                key.Value.Scores[j + 1].Share = temp.Share;
                                key.Value.Scores[j + 1].DeleteScore = temp.DeleteScore;
                            }
                        }
                    }

                    break;
                    case Sort_By_Category.Score_Descending:
                    for (int i = 0; i < key.Value.Scores.Count; i++)
                    {
                        for (int j = 0; j < key.Value.Scores.Count - 1; j++)
                        {
                            // The highest score goes first. With this order, the
                            // one-score-per-user pass below keeps each player's highest score,
                            // because it keeps the first entry seen for each name.
                            if (key.Value.Scores[j].Score < key.Value.Scores[j + 1].Score)
                            {
                                temp.Name = key.Value.Scores[j].Name;
                                temp.Score = key.Value.Scores[j].Score;
                                temp.Date = key.Value.Scores[j].Date;
                                temp.PrimaryKey = key.Value.Scores[j].PrimaryKey;
                                temp.Share = key.Value.Scores[j].Share;
                                temp.DeleteScore = key.Value.Scores[j].DeleteScore;

                                key.Value.Scores[j].Name = key.Value.Scores[j + 1].Name;
                                key.Value.Scores[j].Score = key.Value.Scores[j + 1].Score;
                                key.Value.Scores[j].Date = key.Value.Scores[j + 1].Date;
                                key.Value.Scores[j].PrimaryKey = key.Value.Scores[j + 1].PrimaryKey;
                                key.Value.Scores[j].Share = key.Value.Scores[j + 1].Share;
                                key.Value.Scores[j].DeleteScore = key.Value.Scores[j + 1].DeleteScore;
                                key.Value.Scores[j + 1].Name = temp.Name;
                                key.Value.Scores[j + 1].Score = temp.Score;
                                key.Value.Scores[j + 1].Date = temp.Date;
                                key.Value.Scores[j + 1].PrimaryKey = temp.PrimaryKey;
                                key.Value.Scores[j + 1].Share = temp.Share;
                                key.Value.Scores[j + 1].DeleteScore = temp.DeleteScore;
                            }
                        }
                    }

                    break;
                }
            }
            // RemoveList is deduplicated by PrimaryKey, walking from the end, so of several
            // entries with one key the last one added stays. Example: keys A, B, A lose the first
            // A and become B, A.
            List<string> RemoveKeys = new List<string>();
            for (int i = RemoveList.Count - 1; i >= 0; i--)
            {
                if (!RemoveKeys.Contains(RemoveList[i].PrimaryKey))
                {
                    RemoveKeys.Add(RemoveList[i].PrimaryKey);
                }
                else
                {
                    RemoveList.RemoveAt(i);
                }

            }



            // Any held score whose level and key match a RemoveList entry is flagged. This is how
            // deletions loaded from file or received from peers reach Levels.
            for (int i = 0; i < RemoveList.Count; i++)
            {
                if (Levels.Keys.Contains(RemoveList[i].Level))
                {
                    for (int j = 0; j < Levels[RemoveList[i].Level].Scores.Count; j++)
                    {
                        if (Levels[RemoveList[i].Level].Scores[j].PrimaryKey ==
                            RemoveList[i].PrimaryKey)
                        {
                            Levels[RemoveList[i].Level].Scores[j].DeleteScore = true;
                        }
                    }
                }
            }

            RemoveBadScores = false;

            foreach (KeyValuePair<string, LevelScoreCollection> key in Levels)
            {
                // Walks backward so RemoveAt(i) does not shift entries still to be visited. Each
                // flagged score is copied into RemoveList before removal; a key already there ends
                // up twice and collapses in the next Sort's dedupe pass.
                for (int i = key.Value.Scores.Count - 1; i >= 0; i--)
                {
                    if (key.Value.Scores[i].DeleteScore)
                    {
                        HighScoreLevel Score_To_Remove = new HighScoreLevel();

                        Score_To_Remove.Level = key.Key;
                        Score_To_Remove.DeleteScore = true;
                        Score_To_Remove.Date = key.Value.Scores[i].Date;
                        Score_To_Remove.Name = key.Value.Scores[i].Name;
                        Score_To_Remove.PrimaryKey = key.Value.Scores[i].PrimaryKey;
                        Score_To_Remove.Score = key.Value.Scores[i].Score;
                        Score_To_Remove.Share = key.Value.Scores[i].Share;
                        RemoveList.Add(Score_To_Remove);
                        key.Value.Scores.RemoveAt(i);

                    }

                }

            }


            foreach (KeyValuePair<string, LevelScoreCollection> key in Levels)
            {

                // Names are compared lowercased, and the first entry per name in the sorted order
                // is kept while later ones are flagged. These entries are removed below without
                // being added to RemoveList, so they are neither saved as deletions nor sent to
                // peers.
                if (!key.Value.AllowMoreThanOneScorePerUser)
                {
                    List<string> SeenNames = new List<string>();
                    for (int i = 0; i < key.Value.Scores.Count; i++)
                    {
                        if (!SeenNames.Contains(key.Value.Scores[i].Name.ToLower()))
                        {
                            SeenNames.Add(key.Value.Scores[i].Name.ToLower());
                        }
                        else
                        {
                            key.Value.Scores[i].DeleteScore = true;
                        }
                    }
                }


            }


            foreach (KeyValuePair<string, LevelScoreCollection> key in Levels)
            {

                for (int i = key.Value.Scores.Count - 1; i >= 0; i--)
                {
                    // This also cuts the list to MaxNumberOfScores, dropping from the end of the
                    // sorted order. Example: with a maximum of 10 and 12 entries, indexes 11 and
                    // 10 are removed.
                    if (key.Value.Scores[i].DeleteScore || (i >= key.Value.MaxNumberOfScores))
                    {
                        key.Value.Scores.RemoveAt(i);
                    }
                }
            }


            // LevelScores is refreshed as a field-by-field copy under a lock on itself, so readers
            // can lock the same object to see a consistent board. Existing HighScore objects are
            // reused, and any extras are trimmed after the loop.
            lock (LevelScores)
            {
                foreach (KeyValuePair<string, LevelScoreCollection> key in Levels)
                {

                    if (!LevelScores.ContainsKey(key.Key))
                    {
                        LevelScores.Add(key.Key, new LevelScoreCollection());

                    }

                    for (int i = 0; i < Levels[key.Key].Scores.Count; i++)
                    {
                        if (i >= LevelScores[key.Key].Scores.Count)
                        {
                            LevelScores[key.Key].Scores.Add(new HighScore());
                        }

                        LevelScores[key.Key].Scores[i].Date = Levels[key.Key].Scores[i].Date;
                        LevelScores[key.Key].Scores[i].DeleteScore = Levels[key.Key].Scores[i].DeleteScore;
                        LevelScores[key.Key].Scores[i].Name = Levels[key.Key].Scores[i].Name;
                        LevelScores[key.Key].Scores[i].PrimaryKey = Levels[key.Key].Scores[i].PrimaryKey;
                        LevelScores[key.Key].Scores[i].Score = Levels[key.Key].Scores[i].Score;
                        LevelScores[key.Key].Scores[i].Share = Levels[key.Key].Scores[i].Share;
                        // The level settings are copied inside the per-score loop, so a level with
                        // no scores keeps the LevelScoreCollection defaults in LevelScores.
                        LevelScores[key.Key].AllowMoreThanOneScorePerUser = Levels[key.Key].AllowMoreThanOneScorePerUser;
                        LevelScores[key.Key].MaxNumberOfScores = Levels[key.Key].MaxNumberOfScores;
                        LevelScores[key.Key].SortBy = Levels[key.Key].SortBy;
                        // DateTime ticks are 100 ns, so 9.6e9 ticks is 960 seconds: a score dated
                        // within the last 16 minutes is marked New. Received scores carry the
                        // local time of receipt, so they count as new too.
                        if ((DateTime.Now.Ticks - LevelScores[key.Key].Scores[i].Date.Ticks) > 9.6e+9)
                        {
                            LevelScores[key.Key].Scores[i].New = false;
                        }
                        else
                        {
                            LevelScores[key.Key].Scores[i].New = true;
                        }




                    }
                    // Trims the copy when Levels has shrunk since the last sort. Example: 8 held
                    // entries and 10 copied ones drop the last two copies.
                    while (Levels[key.Key].Scores.Count < LevelScores[key.Key].Scores.Count)
                    {
                        LevelScores[key.Key].Scores.RemoveAt(LevelScores[key.Key].Scores.Count - 1);
                    }



                }
            }
            time.Stop();
        }

        /// <summary>
        /// Storage callback from Load. It replaces Levels with the saved file, loads RemoveList and
        /// raises SortScores so that deletions and limits are applied on the next pass. If the
        /// score file is missing, Levels and LevelScores are left as they were. _Busy and LoadSoon
        /// are cleared at the end, which lets ScoreBoardUpdate and Save resume.
        /// </summary>
        void OnLoad(IAsyncResult Result)
        {

            StorageContainer container = HardDisk.EndOpenContainer(Result);

            // load the high scores
            if (container.FileExists(FileName))
            {
                Stream stream = null;
                try
                    {
                // Levels is cleared before the file is parsed, so a failure in the score file
                // leaves it empty. A failure with the remove file after that keeps the loaded
                // scores and the old RemoveList, but SortScores is not raised.
                Levels.Clear();
                stream = container.OpenFile(FileName, FileMode.Open);

                List<HighScoreLevel> Scores = new List<HighScoreLevel>();
                XmlSerializer serializer =
                    new XmlSerializer(typeof(List<HighScoreLevel>));
               
                    Scores = (List<HighScoreLevel>)serializer.Deserialize(stream);
                    for (int i = 0; i < Scores.Count; i++)
                    {

                        HighScore Score = new HighScore();
                        // Names are lowercased as in the queue merge, so DeleteScore and the
                        // one-score-per-user check compare them the same way.
                        Score.Name = Scores[i].Name.ToLower();
                        Score.Score = Scores[i].Score;
                        Score.Date = Scores[i].Date;
                        Score.DeleteScore = Scores[i].DeleteScore;
                        Score.Share = Scores[i].Share;
                        Score.PrimaryKey = Scores[i].PrimaryKey;
                        if (!Levels.ContainsKey(Scores[i].Level))
                        {
                            Levels.Add(Scores[i].Level, new LevelScoreCollection());
                        }
                        Levels[Scores[i].Level].Scores.Add(Score);
                    }

                    stream.Close();
                    stream = container.OpenFile(RemoveFileName, FileMode.Open);
                    serializer =
                        new XmlSerializer(typeof(List<HighScoreLevel>));
                    RemoveList = (List<HighScoreLevel>)serializer.Deserialize(stream);
                    SortScores = true;

                    stream.Close();
                }
                catch
                {
                    if (stream != null)
                        stream.Close();
                }
                
            
            
                // LevelScores is filled straight away so readers see the loaded board before Sort
                // runs. A new HighScore is appended for each index and the list is then trimmed,
                // so entries 0 to n-1 are overwritten and any leftovers are removed.
                foreach (KeyValuePair<string, LevelScoreCollection> key in Levels)
                {
                    if (!LevelScores.ContainsKey(key.Key))
                    {
                        LevelScores.Add(key.Key, new LevelScoreCollection());

                    }

                    for (int i = 0; i < Levels[key.Key].Scores.Count; i++)
                    {
                        LevelScores[key.Key].Scores.Add(new HighScore());
                        LevelScores[key.Key].Scores[i].Date = Levels[key.Key].Scores[i].Date;
                        LevelScores[key.Key].Scores[i].DeleteScore = Levels[key.Key].Scores[i].DeleteScore;
                        LevelScores[key.Key].Scores[i].Name = Levels[key.Key].Scores[i].Name;
                        LevelScores[key.Key].Scores[i].PrimaryKey = Levels[key.Key].Scores[i].PrimaryKey;
                        LevelScores[key.Key].Scores[i].Score = Levels[key.Key].Scores[i].Score;
                        LevelScores[key.Key].Scores[i].Share = Levels[key.Key].Scores[i].Share;
                        LevelScores[key.Key].AllowMoreThanOneScorePerUser = Levels[key.Key].AllowMoreThanOneScorePerUser;
                        LevelScores[key.Key].MaxNumberOfScores = Levels[key.Key].MaxNumberOfScores;
                        LevelScores[key.Key].SortBy = Levels[key.Key].SortBy;

                    }
                    while (Levels[key.Key].Scores.Count < LevelScores[key.Key].Scores.Count)
                    {
                        LevelScores[key.Key].Scores.RemoveAt(LevelScores[key.Key].Scores.Count - 1);
                    }

                }
            }

            _Busy = false;
            LoadSoon = false;

            container.Dispose();

        }

        /// <summary>
        /// Fallback used when no storage device is connected: it reads the same two files from the
        /// content folder on the calling thread. Unlike OnLoad, it adds to Levels without clearing,
        /// keeps name case and does not raise SortScores. Any failure is swallowed and leaves
        /// DefaltScoresLoaded false.
        /// </summary>
        void LoadDefaltFile()
        {
            // load the high scores
            FileStream file = null;
            try
            {
                file = File.OpenRead(Path.Combine(ContentRootDir, FileName));

                List<HighScoreLevel> Scores = new List<HighScoreLevel>();
                XmlSerializer serializer =
                    new XmlSerializer(typeof(List<HighScoreLevel>));


                Scores = (List<HighScoreLevel>)serializer.Deserialize(file);
                for (int i = 0; i < Scores.Count; i++)
                {

                    HighScore Score = new HighScore();
                    Score.Name = Scores[i].Name;
                    Score.Score = Scores[i].Score;
                    Score.Date = Scores[i].Date;
                    Score.DeleteScore = Scores[i].DeleteScore;
                    Score.Share = Scores[i].Share;
                    Score.PrimaryKey = Scores[i].PrimaryKey;

                    if (!Levels.ContainsKey(Scores[i].Level))
                    {
                        Levels.Add(Scores[i].Level, new LevelScoreCollection());
                    }

                    Levels[Scores[i].Level].Scores.Add(Score);
                }

                file.Close();

                file = File.OpenRead(Path.Combine(ContentRootDir, RemoveFileName));
                serializer =
                    new XmlSerializer(typeof(List<HighScoreLevel>));
                RemoveList = (List<HighScoreLevel>)serializer.Deserialize(file);

                file.Close();

                DefaltScoresLoaded = true;


            }
            catch
            {
                if (file != null)
                    file.Close();
            }

            // Same mirror step as in OnLoad. It runs even after a failed read, so LevelScores
            // matches whatever reached Levels.
            foreach (KeyValuePair<string, LevelScoreCollection> key in Levels)
            {
                if (!LevelScores.ContainsKey(key.Key))
                {
                    LevelScores.Add(key.Key, new LevelScoreCollection());

                }

                for (int i = 0; i < Levels[key.Key].Scores.Count; i++)
                {
                    LevelScores[key.Key].Scores.Add(new HighScore());
                    LevelScores[key.Key].Scores[i].Date = Levels[key.Key].Scores[i].Date;
                    LevelScores[key.Key].Scores[i].DeleteScore = Levels[key.Key].Scores[i].DeleteScore;
                    LevelScores[key.Key].Scores[i].Name = Levels[key.Key].Scores[i].Name;
                    LevelScores[key.Key].Scores[i].PrimaryKey = Levels[key.Key].Scores[i].PrimaryKey;
                    LevelScores[key.Key].Scores[i].Score = Levels[key.Key].Scores[i].Score;
                    LevelScores[key.Key].Scores[i].Share = Levels[key.Key].Scores[i].Share;
                    LevelScores[key.Key].AllowMoreThanOneScorePerUser = Levels[key.Key].AllowMoreThanOneScorePerUser;
                    LevelScores[key.Key].MaxNumberOfScores = Levels[key.Key].MaxNumberOfScores;
                    LevelScores[key.Key].SortBy = Levels[key.Key].SortBy;
                }
                while (Levels[key.Key].Scores.Count < LevelScores[key.Key].Scores.Count)
                {
                    LevelScores[key.Key].Scores.RemoveAt(LevelScores[key.Key].Scores.Count - 1);
                }

            }

        }

        /// <summary>
        /// Storage callback from Save. It writes every score in Levels as a flat XML list, then
        /// RemoveList to its own file, then an empty ghost file. Any failure is swallowed after the
        /// container is disposed, and _Busy is cleared either way so updates resume.
        /// </summary>
        void OnSave(IAsyncResult Result)
        {
            StorageContainer container = null;
            try
            {
                container = HardDisk.EndOpenContainer(Result);

                Stream stream = container.CreateFile(FileName);
                // Levels is flattened into HighScoreLevel records because those carry the level
                // name, which is the shape OnLoad and LoadDefaltFile read back.
                List<HighScoreLevel> Scores = new List<HighScoreLevel>();

                foreach (KeyValuePair<string, LevelScoreCollection> key in Levels)
                {
                    for (int i = 0; i < key.Value.Scores.Count; i++)
                    {
                        HighScoreLevel Score = new HighScoreLevel();
                        Score.Level = key.Key;
                        Score.Name = key.Value.Scores[i].Name;
                        Score.PrimaryKey = key.Value.Scores[i].PrimaryKey;
                        Score.Score = key.Value.Scores[i].Score;
                        Score.Share = key.Value.Scores[i].Share;
                        Score.Date = key.Value.Scores[i].Date;
                        Score.DeleteScore = key.Value.Scores[i].DeleteScore;

                        Scores.Add(Score);
                    }
                }

                XmlSerializer serializer = new XmlSerializer(typeof(List<HighScoreLevel>));
                serializer.Serialize(stream, Scores);
               

                stream.Close();

                stream = container.CreateFile(RemoveFileName);
                serializer = new XmlSerializer(typeof(List<HighScoreLevel>));
                serializer.Serialize(stream, RemoveList);
                
                stream.Close();

               
                    stream = container.CreateFile(GhostDataFileName);
                    stream.Close();
                

                container.Dispose();
            }
            catch
            {
                if (container != null)
                    container.Dispose();
            }
                _Busy = false;

        }

        /// <summary>
        /// Without a connected device, SaveSoon is dropped and changes stay only in memory until
        /// another change raises it again. Otherwise _Busy holds off further passes until OnSave
        /// runs.
        /// </summary>
        void Save()
        {
            if(HardDisk == null ||
                !HardDisk.IsConnected)
            {
                SaveSoon = false;
                return;
            }
            SaveSoon = false;
            _Busy = true;

            HardDisk.BeginOpenContainer(ContainerName, OnSave, null);
        }

        /// <summary>
        /// Body of T: each wake from _WaitOn runs one ScoreBoardUpdate. Stopped is checked only
        /// between passes.
        /// </summary>
        public void ThreadUpdate()
        {
            while (!Stopped)
            {
                _WaitOn.WaitOne();
                ScoreBoardUpdate();
            }
        }

        /// <summary>
        /// Without a connected device, the default file is read at once on this thread. Otherwise
        /// the container is opened asynchronously and OnLoad finishes the job while _Busy holds off
        /// other work. LoadSoon is cleared before either path, so the load is attempted once.
        /// </summary>
        void Load()
        {
            if (HardDisk == null ||
               !HardDisk.IsConnected)
            {
                LoadSoon = false;
                LoadDefaltFile();
                return;
            }
            LoadSoon = false;
            _Busy = true;

            HardDisk.BeginOpenContainer(ContainerName, OnLoad, null);
        }

        /// <summary>
        /// One pass in a fixed order: merge queued scores, load if still pending, sort if anything
        /// changed, save, then run the network. Sort comes before Save so the file holds the
        /// trimmed board, and Save waits for LoadSoon to clear. While _Busy is set, the whole pass
        /// is skipped.
        /// </summary>
        void ScoreBoardUpdate()
        {
           
            if (!_Busy)
            {
                // Queued scores are not merged while the status is InSession. The scores being
                // sent stay fixed, and those received in that session wait in the queue until the
                // status changes.
                while (Scores_To_Add.Count > 0 && Status!=Network_Status.InSession )
                {
                    HighScoreLevel Result_Score = new HighScoreLevel();
                    lock (Scores_To_Add) Result_Score = Scores_To_Add.Dequeue();
                    HighScore theresultscore = new HighScore();
                    // Names are lowercased on the way in, so "Bob" and "bob" count as one player
                    // for DeleteScore and the one-score-per-user rule.
                    theresultscore.Name = Result_Score.Name.ToLower();
                    theresultscore.Score = Result_Score.Score;
                    theresultscore.Date = Result_Score.Date;
                    theresultscore.DeleteScore = Result_Score.DeleteScore;
                    theresultscore.Share = Result_Score.Share;
                    theresultscore.PrimaryKey = Result_Score.PrimaryKey;

                    // A score for an unknown level creates that level with the
                    // LevelScoreCollection defaults for sorting and limits.
                    if (!Levels.ContainsKey(Result_Score.Level))
                    {
                        Levels.Add(Result_Score.Level, new LevelScoreCollection());
                    }

                    Levels[Result_Score.Level].Scores.Add(theresultscore);
                    SortScores = true;
                    SaveSoon = true;
                }


                if (AllowSavingLoading && LoadSoon)
                {
                    Load();

                }

                // A sort always leads to a save request, even when it only reapplied deletions.
                if (SortScores)
                {
                    Sort();
                    SaveSoon = true;
                    SortScores = false;

                }

                if (AllowSavingLoading && SaveSoon && !LoadSoon)
                {
                    Save();
                }
               
                if (NetworkMode)
                {
                    UpdateNetwork();
                }

               
               
            }
        }

        #region network stuff

        /// <summary>
        /// Accumulates dt; UpdateNetwork does nothing until it passes CoolOff. It is reset on
        /// failures and when a session ends but not on success, so a working session is updated
        /// every pass.
        /// </summary>
        private float NetworkTime = 0;

        /// <summary>
        /// Frame time from the last Update call, read by UpdateNetwork, which may run on T.
        /// </summary>
        private float dt;

        /// <summary>
        /// State machine. None starts a find, and Finding has no case, so it just waits for the
        /// callback. Joining and Start_Hosting issue a join or a create, InLobby waits for players,
        /// and InSession exchanges scores. Callbacks and event handlers move the status between
        /// these states.
        /// </summary>
        Network_Status Status = Network_Status.None;


        /// <summary>
        /// Result of the last find; Joining indexes into it with _LastSessionJoined.
        /// </summary>
        private AvailableNetworkSessionCollection Avalable_Sessions;


        private NetworkSession _networkSession;

        /// <summary>
        /// Reused for every packet; Packet_Score.Read and Write take them by ref.
        /// </summary>
        private PacketReader _packetReader = new PacketReader();
        private PacketWriter _packetWriter = new PacketWriter();


        private float SessionTimer = 0;
      
        float WaitForPeersToJoin = 200000;

            /// <summary>
            /// Set while BeginCreate is pending so Start_Hosting does not issue a second create.
            /// The None state and the session-end handler clear it.
            /// </summary>
            bool CreatingSession = false;

            /// <summary>
            /// The same guard for BeginJoin in Joining; On_Join_Session clears it whether or not
            /// the join worked.
            /// </summary>
            bool AttemptingJoin = false;

        /// <summary>
        /// Batch size: sending flushes a packet after this many scores, and receiving handles at
        /// most this many entries from one packet.
        /// </summary>
        int NumberOfScoresToSenderPerPacket = 30;
        /// <summary>
        /// Maps a host gamertag to the RunningTime after which that host may be joined again. Each
        /// join attempt blocks the host for 300000 units of running time, and Joining prunes
        /// expired entries before it chooses.
        /// </summary>
        Dictionary<string, double> PreviousHosts = new Dictionary<string, double>();
        /// <summary>
        /// Raised in the None state, once per find-and-join cycle, and cleared after the first
        /// InSession pass, so each session sends the local scores once.
        /// </summary>
        bool SendData = false;

        /// <summary>
        /// Time since data last arrived in InSession. The host ends the game once it exceeds
        /// TimeToWaitForData, and OnGameStarted zeroes it.
        /// </summary>
        float WaitForDataTimer = 0;
     
        const float TimeToWaitForData = 5000;

        /// <summary>
        /// Host-only lobby timer, compared against TimeToWaitForPeerConnection.
        /// </summary>
        float WaitForPeers = 0;

        const float TimeToWaitForPeerConnection = 30000;

        /// <summary>
        /// Never reset; it is the clock for PreviousHosts expiry.
        /// </summary>
        double RunningTime = 0;

        /// <summary>
        /// Called once per session, after a create or a join succeeds. GameStarted and GameEnded
        /// drive Status, while the join and leave handlers do nothing.
        /// </summary>
        void _HookSessionEvents()
        {
          

            _networkSession.GamerJoined +=
                new EventHandler<GamerJoinedEventArgs>(_networkSession_Join);
            _networkSession.GamerLeft +=
                new EventHandler<GamerLeftEventArgs>(_networkSession_Left);
            _networkSession.GameEnded +=
                new EventHandler<GameEndedEventArgs>(_networkSession_End);
            _networkSession.GameStarted +=
                new EventHandler<GameStartedEventArgs>(OnGameStarted);
           

           
        }
        /// <summary>
        /// GameStarted moves this machine into the InSession branch of UpdateNetwork, where the
        /// scores are sent.
        /// </summary>
        private void OnGameStarted(object sender, GameStartedEventArgs e)
        {
            Status = Network_Status.InSession;
            // Each session waits afresh for the other's scores.
            WaitForDataTimer = 0;
        }
        private void _networkSession_Join(object sender, GamerJoinedEventArgs e)
        {
        }

        private void _networkSession_Left(object sender, GamerLeftEventArgs e)
        {
        }

        /// <summary>
        /// Disposing the session and zeroing NetworkTime returns the machine to None after a full
        /// CoolOff. That starts a fresh find, and SendData is raised again there.
        /// </summary>
        private void _networkSession_End(object sender, GameEndedEventArgs e)
        {
            _networkSession.Dispose();
            Status = Network_Status.None;
            NetworkTime = 0;
            AttemptingJoin = false;
            CreatingSession = false;
            RemoveBadScores = true;

        }

        /// <summary>
        /// Create callback. Host migration and join-in-progress are turned off, so a session ends
        /// with its host and nobody enters after StartGame. Status passes through Hosting and lands
        /// on InLobby in the same call, with every local gamer marked ready. On failure the machine
        /// returns to None and waits a CoolOff.
        /// </summary>
        private void _On_Created_Session(IAsyncResult result)
        {
            try
            {
                _networkSession = NetworkSession.EndCreate(result);
                _networkSession.AllowHostMigration = false;
                _networkSession.AllowJoinInProgress = false;
                _HookSessionEvents();


                Status = Network_Status.Hosting;
                CreatingSession = false;
                SessionTimer = 0;

                for (int i = 0; i < _networkSession.LocalGamers.Count; i++)
                {
                    _networkSession.LocalGamers[i].IsReady = true;

                }



                Status = Network_Status.InLobby;



            }
            catch
            {
                Status = Network_Status.None;
                NetworkTime = 0;

            }

        }

        /// <summary>
        /// gets called by a callback anytime a user tries to find a network session to join
        /// </summary>
        /// <param name="result"></param>
        private void Find_All_Avalible_Sessions(IAsyncResult result)
        {

            try
            {
                // Finding ends here: any open session means Joining, and none means this machine
                // hosts one itself. A failed find returns to None after a CoolOff.
                Avalable_Sessions = NetworkSession.EndFind(result);
                if (Avalable_Sessions.Count > 0)
                {
                    Status = Network_Status.Joining;
                }

                else
                {
                    Status = Network_Status.Start_Hosting;
                }

            }
            catch
            {
                Status = Network_Status.None;
                NetworkTime = 0;
            }
        }


        /// <summary>
        /// Index into Avalable_Sessions of the next session to try; Joining advances it round-robin
        /// across the find results.
        /// </summary>
        int _LastSessionJoined = 0;
        /// <summary>
        /// Join callback. On success the first local gamer is marked ready and the events are
        /// hooked; on failure the machine waits a CoolOff and starts over.
        /// </summary>
        private void On_Join_Session(IAsyncResult result)
        {
            try
            {
                _networkSession = NetworkSession.EndJoin(result);
                Status = Network_Status.InLobby;
                _networkSession.LocalGamers[0].IsReady = true;
                _HookSessionEvents();
            }
            catch (Exception)
            {
                Status = Network_Status.None;
                NetworkTime = 0;
            }

            AttemptingJoin = false;

        }



        /// <summary>
        /// Driven only from ScoreBoardUpdate when NetworkMode is on. Once NetworkTime passes
        /// CoolOff, it checks that the controlling player may play online, advances the state
        /// machine one step and pumps the session.
        /// </summary>
        void UpdateNetwork()
        {
          
            NetworkTime += dt;
            RunningTime += dt;
            
            if (NetworkTime > CoolOff)
            {

                // check that we have a real player and if we do, 
                // we are connected to live and our profile has the 
                // privlidge to play online 
                if (SignedInGamer.SignedInGamers.Count == 0
                      || SignedInGamer.SignedInGamers[ControlingPlayer] == null
                    || !SignedInGamer.SignedInGamers[ControlingPlayer].Privileges.AllowOnlineSessions
                    || !SignedInGamer.SignedInGamers[ControlingPlayer].IsSignedInToLive
                    )
                {

                    // Without an eligible player, everything is reset and any session is disposed;
                    // the check repeats after another CoolOff.
                    NetworkTime = 0;
                    Status = Network_Status.None;
                    WaitForPeers = 0;




                    if (_networkSession != null && !_networkSession.IsDisposed)
                    {
                        _networkSession.Dispose();
                    }
                
                 }
                else
                {

                    switch (Status)
                    {

                        case Network_Status.None:



                            // Entering None after a timeout may leave a live session, so it is
                            // disposed before the next search.
                            if (_networkSession != null && !_networkSession.IsDisposed)
                            {
                                _networkSession.Dispose();

                            }
                            SendData = true;
                            AttemptingJoin = false;
                            CreatingSession = false;
                            Status = Network_Status.Finding;

                            // Searches PlayerMatch sessions for 1 local gamer;
                            // Find_All_Avalible_Sessions then moves Status on to Joining or
                            // Start_Hosting.
                            NetworkSession.BeginFind(
                     NetworkSessionType.PlayerMatch, 1, null,
                 new AsyncCallback(Find_All_Avalible_Sessions), null);


                            break;
                        case Network_Status.Joining:

                           

                            // A BeginJoin is pending, so nothing is done until On_Join_Session
                            // clears AttemptingJoin.
                            if (AttemptingJoin)
                            {
                                break;
                            }
                            AttemptingJoin = true;
                            Queue<string> RemovingIndexs = new Queue<string>();

                            // Expired entries are collected first and removed after the loop,
                            // because a Dictionary can't be changed while it is being enumerated.
                            foreach (KeyValuePair<string, double> ke in PreviousHosts)
                            {

                                if (ke.Value < RunningTime)
                                {
                                    RemovingIndexs.Enqueue(ke.Key);
                                }
                            }


                            while (RemovingIndexs.Count > 0)
                            {
                                string Index = RemovingIndexs.Dequeue();
                                if (PreviousHosts.ContainsKey(Index))
                                {
                                    PreviousHosts.Remove(Index);
                                }
                            }

                            // Round robin over the found sessions: with 3 sessions, index 2
                            // advances to 3, which exceeds Count - 1 = 2, so it wraps to 0.
                            _LastSessionJoined++;

                            if (_LastSessionJoined > Avalable_Sessions.Count - 1)
                            {
                                _LastSessionJoined = 0;

                            }

                            try
                            {
                                // A session hosted by a friend who has not been tried recently
                                // replaces the round-robin choice; with several, the last one in
                                // the list wins. Any failure while reading friends keeps the
                                // round-robin index.
                                FriendCollection friends = SignedInGamer.SignedInGamers[ControlingPlayer].GetFriends();

                                for (int i = 0; i < Avalable_Sessions.Count; i++)
                                {

                                    for (int j = 0; j < friends.Count; j++)
                                    {
                                        if (friends[j].Gamertag == Avalable_Sessions[i].HostGamertag &&
                                            !PreviousHosts.ContainsKey(friends[j].Gamertag))
                                        {
                                            _LastSessionJoined = i;

                                        }


                                    }
                                }
                            }
                            catch
                            {

                            }



                            try
                            {
                                // A host recorded in PreviousHosts is not joined again until its
                                // entry expires. In that case the machine gives up this round and
                                // goes back to None after a CoolOff.
                                if (!PreviousHosts.ContainsKey(Avalable_Sessions[_LastSessionJoined].HostGamertag))
                                {
                                    NetworkSession.BeginJoin(Avalable_Sessions[_LastSessionJoined],
                        new AsyncCallback(On_Join_Session), null);
                                    PreviousHosts.Add(Avalable_Sessions[_LastSessionJoined].HostGamertag, RunningTime + 300000);
                                }
                                else
                                {
                                    Status = Network_Status.None;
                                    if (_networkSession != null)
                                        _networkSession.Dispose();
                                    
                                    NetworkTime = 0;

                                }
                            }
                            catch
                            {
                                // Any failure in starting the join resets the status to None; the
                                // inner try covers a null or already disposed session.
                                try
                                {
                                    Status = Network_Status.None;
                                    _networkSession.Dispose();
                                    NetworkTime = 0;


                                }
                                catch
                                {
                                }
                            }
                            break;
                        case Network_Status.Start_Hosting:
                            // CreatingSession prevents a second BeginCreate while one is pending.
                            if (CreatingSession)
                                break;

                            CreatingSession = true;
                            // PlayerMatch with 1 local gamer and room for 31 gamers in all;
                            // _On_Created_Session completes it.
                            NetworkSession.BeginCreate(
                           NetworkSessionType.PlayerMatch, 1, 31,
                       new AsyncCallback(_On_Created_Session), null);

                            break;
                        case Network_Status.InLobby:

                            // The host starts the game only after TimeToWaitForPeerConnection of
                            // lobby time, and only if someone remote has joined and everyone is
                            // ready. Otherwise the session is dropped at that point and the search
                            // starts again.
                            if (_networkSession.IsHost)
                            {


                                WaitForPeers += dt;
                                if (_networkSession.IsEveryoneReady && _networkSession.RemoteGamers.Count > 0 && WaitForPeers > TimeToWaitForPeerConnection)
                                {
                                    _networkSession.StartGame();
                                    // Zeroing the timer here also keeps the timeout check below
                                    // from disposing the session that has just started.
                                    WaitForPeers = 0;
                                }
                                if (WaitForPeers > TimeToWaitForPeerConnection)
                                {
                                    WaitForPeers = 0;
                                    _networkSession.Dispose();
                                    Status = Network_Status.None;
                                    
                                    
                                   
                                }
                            }
                            else
                            {

                                // A client whose host has gone is left alone in the lobby, so it
                                // drops the session.
                                if (_networkSession.RemoteGamers.Count == 0)
                                {
                                    _networkSession.Dispose();
                                    Status = Network_Status.None;

                                  
                                }

                            }
                            break;
                        case Network_Status.InSession:
                            // One Packet_Score is reused for every entry written and read in this
                            // pass.
                            Packet_Score Score = new Packet_Score();

                            // The list is gathered from Levels, not LevelScores, and it includes
                            // every RemoveList entry, so peers learn of deletions by key whatever
                            // their Share value.
                            if (SendData)
                            {
                                int NumberOfScoresSent = 0;
                                int NumberOfPacketsSent = 0;
                                List<HighScoreLevel> SendScores = new List<HighScoreLevel>();
                                foreach (KeyValuePair<string, LevelScoreCollection> key in Levels)
                                {
                                    for (int i = 0; i < key.Value.Scores.Count; i++)
                                    {
                                        if (key.Value.Scores[i].Share)
                                        {

                                            HighScoreLevel Score_To_Send = new HighScoreLevel();
                                            Score._Type = Date_Type.Score;
                                            Score_To_Send.Level = key.Key;
                                            Score_To_Send.Date = key.Value.Scores[i].Date;

                                            Score_To_Send.DeleteScore = key.Value.Scores[i].DeleteScore;


                                            Score_To_Send.Name = key.Value.Scores[i].Name;
                                            Score_To_Send.Score = key.Value.Scores[i].Score;
                                            Score_To_Send.PrimaryKey = key.Value.Scores[i].PrimaryKey;
                                            SendScores.Add(Score_To_Send);
                                        }
                                    }

                                }
                                for (int i = 0; i < RemoveList.Count; i++)
                                {
                                    SendScores.Add(RemoveList[i]);
                                }

                                for (int i = 0; i < SendScores.Count; i++)
                                {
                                    Score._Type = Date_Type.Score;
                                    Score.Level = SendScores[i].Level;

                                    Score.Score.Date = SendScores[i].Date;
                                    Score.Score.DeleteScore = SendScores[i].DeleteScore;
                                    Score.Score.Name = SendScores[i].Name;
                                    Score.Score.PrimaryKey = SendScores[i].PrimaryKey;
                                    Score.Score.Score = SendScores[i].Score;
                                    // Every sent score is marked shared, so a receiver passes it
                                    // on again in its own later sessions.
                                    Score.Score.Share = true;

                                    Score.Write(ref _packetWriter);
                                    NumberOfScoresSent++;

                                    // Each full batch is sent reliably and in order to every
                                    // remote gamer. Example: 65 scores give packets after 30 and
                                    // 60, then a last one with 5 scores and the end marker.
                                    if (NumberOfScoresSent >= NumberOfScoresToSenderPerPacket)
                                    {


                                        foreach (NetworkGamer g in _networkSession.RemoteGamers)
                                        {
                                            _networkSession.LocalGamers[0].SendData(_packetWriter, SendDataOptions.ReliableInOrder, g);
                                        }
                                        NumberOfPacketsSent++;
                                        NumberOfScoresSent = 0;
                                    }

                                }
                                // The end marker tells the receiver's loop to stop; it is sent
                                // even when there were no scores.
                                Score._Type = Date_Type.EndOfDate;
                                Score.Write(ref _packetWriter);
                                foreach (NetworkGamer g in _networkSession.RemoteGamers)
                                {
                                    _networkSession.LocalGamers[0].SendData(_packetWriter, SendDataOptions.ReliableInOrder, g);
                                }
                                NumberOfPacketsSent++;
                                SendScores.Clear();
                            }
                            SendData = false;

                            WaitForDataTimer += dt;



                            // With no local gamer left the session can't be used, so the machine
                            // returns to None.
                            if (_networkSession.LocalGamers.Count == 0)
                            {

                                Status = Network_Status.None;

                            }
                            else
                                if (_networkSession.LocalGamers[0].IsDataAvailable)
                                {

                                    // Any arriving packet resets the host's wait, so the game ends
                                    // only after TimeToWaitForData passes with nothing received.
                                    // At most one packet is read per pass.
                                    WaitForDataTimer = 0;

                                    NetworkGamer sender;
                                    HighScoreLevel DataReceived;

                                    _networkSession.LocalGamers[0].ReceiveData(_packetReader, out sender);
                                    int AmountofData = 0;

                                    {
                                        Score.Read(ref _packetReader);


                                        for (int i = 0; i < NumberOfScoresToSenderPerPacket; i++)
                                        {

                                            // A score already held under its key is not added again; a deletion
                                            // still is.
                                            if (Score._Type == Date_Type.Score && (Score.Score.DeleteScore || !Levels.ContainsKey(Score.Level)
                                                || !Levels[Score.Level].Scores.Exists(s => s.PrimaryKey == Score.Score.PrimaryKey)))
                                            {
                                                // Received entries are queued like local ones and
                                                // merged once the status leaves InSession. A
                                                // received deletion is copied into RemoveList by
                                                // Sort, and the score it names is removed by key on
                                                // a later Sort.
                                                DataReceived = new HighScoreLevel();
                                                DataReceived.Date = DateTime.Now;
                                                DataReceived.DeleteScore = Score.Score.DeleteScore;
                                                DataReceived.Level = Score.Level;
                                                DataReceived.Name = Score.Score.Name;
                                                DataReceived.PrimaryKey = Score.Score.PrimaryKey;
                                                DataReceived.Score = Score.Score.Score;
                                                DataReceived.Share = Score.Score.Share;
                                                lock (Scores_To_Add) Scores_To_Add.Enqueue(DataReceived);
                                                AmountofData++;
                                            }

                                            // Reads the next entry; the loop stops at the end
                                            // marker or after NumberOfScoresToSenderPerPacket
                                            // entries.
                                            Score.Read(ref _packetReader);
                                            if (Score._Type == Date_Type.EndOfDate)
                                            {
                                                break;
                                            }
                                        }
                                    }

                                }
                            // Only the host ends the game, when data has stopped arriving;
                            // _networkSession_End then resets the machine.
                            if (_networkSession.IsHost)
                            {
                                if (WaitForDataTimer > TimeToWaitForData)
                                {
                                    _networkSession.EndGame();
                                }
                            }

                            break;
                    }
                }

                // The session is pumped on every pass after the cool-off, whatever the state, and
                // XNA raises the hooked session events from this call. The IsDisposed check
                // matters because several branches above can dispose the session in this same
                // pass.
                if (_networkSession != null && !_networkSession.IsDisposed)
                {
                    _networkSession.Update();
                    
                }
            }




        }
        #endregion
    }
}
