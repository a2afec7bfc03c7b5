/*
 * Holds one named list of songs and, on each Update, starts the next song on the shared
 * MediaPlayer once the player reports Stopped. Songs are picked in list order or by a draw without
 * repeats. Update reads the player state, handles a playlist switch, then acts on TrackOrder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Media;
namespace BelreRo.Audio
{
    public class RsPlayList
    {
        public string Name;

        public static Random RandomNumber = new Random();

        private List<Song> Songs = new List<Song>();
        private List<int> TrackList = new List<int>();

        // -1 so the first sequential step starts on song 0, as a new list does.
        private int _Current_Song = -1;

        public PlayOrder TrackOrder;

        private MediaState PlayingState;

        public RsPlayList(string name)
        {
            Name = name;
        }

        /// <summary>
        /// Add a new track to the play list
        /// </summary>
        public void AddTrack(Song S)
        {
            if (Songs.Count == 0)
            {
                Songs.Add(S);
            }
            else
            {
                bool con = false;
                for (int a = 0; a < this.Songs.Count; a++)
                {
                    if (Songs[a] == S)
                    {
                        con = true;
                    }
                }
                if (!con)
                {
                    Songs.Add(S);
                }
            }
        }

        /// <summary>
        /// Refills TrackList with every song index only when it is empty, so in shuffle mode each
        /// song plays once per round. A song added mid-round joins at the next refill.
        /// </summary>
        private void ReBuildSufffleList()
        {
            if (TrackList.Count == 0)
            {
                for (int a = 0; a < Songs.Count; a++)
                {
                    TrackList.Add(a);
                }
            }
        }
        public void Update(bool NewPlaylist)
        {
            if (Songs.Count == 0)
            {
                return;
            }
            PlayingState = MediaPlayer.State;
            if (NewPlaylist)
            {
                _Current_Song = -1;
                // The state was read before this Stop, so the switch below still sees Playing or
                // Paused and nothing starts in this call; the first song starts on a later Update.
                if (PlayingState==MediaState.Paused ||PlayingState== MediaState.Playing)
                {
                    MediaPlayer.Stop();
                }
            }
            switch (TrackOrder)
            {
                case PlayOrder.Sequential:
                    if (PlayingState == MediaState.Stopped)
                    {
                        _Current_Song++;
                        if (_Current_Song > Songs.Count - 1)
                        {
                            _Current_Song = 0;
                        }

                        MediaPlayer.Play(Songs[_Current_Song]);
                    }
                    break;
                case PlayOrder.Shuffle:
                    ReBuildSufffleList();
                    if (PlayingState == MediaState.Stopped)
                    {
                        // Next(0, Count) gives an index below Count, and removing that entry keeps
                        // the song from being drawn again until the refill; with three songs, the
                        // fourth draw first refills the list to 0, 1, 2.
                        int ran = RandomNumber.Next(0, TrackList.Count);
                        _Current_Song = TrackList[ran];
                        TrackList.RemoveAt(ran);
                        MediaPlayer.Play(Songs[_Current_Song]);
                    }
                    break;
                default:
                    break;
            }
        }
    }
}
