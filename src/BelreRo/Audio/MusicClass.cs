using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Media;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics; 

namespace BelreRo.Audio
{
    public class MusicClass
    {
        /// <summary>
        /// Refreshed from MediaPlayer.GameHasControl in Update; while false, playback calls are
        /// ignored.
        /// </summary>
        public bool GameHasControle = true;
        private List<RsPlayList> PlayLists = new List<RsPlayList>();
        private float Volume = 0.4f;

        /// <summary>
        /// Current Volume of the audio
        /// </summary>
        public float Current_Volume
        {
            get { return Volume; }
        }
        
        private int ActivePlaylist;
        private int _LastActivePlaylist;
        /// <summary>
        /// Update compares this with dt, so dt must be passed in milliseconds.
        /// </summary>
        private const float TimeIntervall = 500; // miliseconds
        private float TimeSinceLastChecked;
        /// <summary>
        /// Constructor
        /// </summary>
        public MusicClass()
        { }

        #region Main
        /// <summary>
        /// Change the volume of the current sog beign played
        /// </summary>
        /// <param name="NewVolumeLevel">the new volume </param>
        public void ChangeVolume(float NewVolumeLevel)
        {
           if (GameHasControle)
            {
                // Clamped to the 0 to 1 range before it reaches MediaPlayer.Volume.
                if (NewVolumeLevel > 1)
                {
                    NewVolumeLevel = 1;
                }
                if (NewVolumeLevel < 0)
                {
                    NewVolumeLevel = 0;
                }
                MediaPlayer.Volume = NewVolumeLevel;
                Volume = NewVolumeLevel;
            }
        }

        /// <summary>
        /// Add a new play list to teh engine
        /// </summary>
        /// <param name="name">the name of the play list</param>
        public void NewPlayList(string name)
        {
            // Playlist names are kept unique; adding an existing name is ignored.
            if (PlayLists.Count == 0)
            {
                PlayLists.Add(new RsPlayList(name));
            }
            else
            {
                bool con = false;
                for (int a = 0; a < PlayLists.Count; a++)
                {
                    if (PlayLists[a].Name == name)
                    {
                        con = true;
                        break;
                    }
                }
                if (!con)
                {
                    PlayLists.Add(new RsPlayList(name));
                }
            }
        }

        /// <summary>
        /// Add a song to a play lest
        /// </summary>
        public void AddToPlayList(Song S, string Playlist)
        {
            if (PlayLists.Count > 0)
            {
                for (int a = 0; a < PlayLists.Count; a++)
                {
                    if (PlayLists[a].Name == Playlist)
                    {
                        PlayLists[a].AddTrack(S);
                    }
                }
            }
        }

        /// <summary>
        /// skip the track to the next one in the playlist
        /// </summary>
        public void SkipTrack()
        {
           if (GameHasControle)
            {
                MediaPlayer.Stop();
            }
            // Setting the timer to the full interval makes the next Update check immediately, so
            // the next track starts without waiting.
            TimeSinceLastChecked = TimeIntervall;
        }

        /// <summary>
        /// Replays the current track
        /// </summary>
        public void ReplayCurrentTrack()
        {
           if (GameHasControle)
            {
                MediaPlayer.MovePrevious();
            }
        }

        /// <summary>
        /// pause the current song
        /// </summary>
        public void Pause()
        {
            if (GameHasControle)
            {
                MediaPlayer.Pause();
            }
        }
        /// <summary>
        /// resume the current song
        /// </summary>
        public void Resume()
        {
            if (GameHasControle)
            {
                MediaPlayer.Resume();
            }
        }

        /// <summary>
        /// Play a specific song
        /// </summary>
        public void Play(Song S)
        {
            if (GameHasControle)
            {
                MediaPlayer.Play(S);
            }
        }

        /// <summary>
        /// change the play order of a specific play list
        /// </summary>
        public void SetPlayListPlayOrder(PlayOrder P, string playlist)
        {
            for (int a = 0; a < PlayLists.Count; a++)
            {
                if (PlayLists[a].Name == playlist)
                {
                    PlayLists[a].TrackOrder = P;
                    return;
                }
            }
        }
        /// <summary>
        /// change the current play list, to the new one specified
        /// </summary>
        /// <param name="newplaylest">the new play list name</param>
        public void ChangePlayList(string newplaylest)
        {
           if (GameHasControle)
            {
                for (int a = 0; a < PlayLists.Count; a++)
                {
                    if (PlayLists[a].Name == newplaylest)
                    {
                        // Stopping first means that when Update sees the changed index, the new
                        // list starts its first or a random track.
                        MediaPlayer.Stop();
                        ActivePlaylist = a;
                        TimeSinceLastChecked = TimeIntervall;
                        break;
                    }
                }
            }
        }


        /// <summary>
        /// you need to call this once every frame to get this to play music!
        /// </summary>
        public void Update(float dt)
        {
            // With no playlists nothing is polled, including GameHasControl.
            if (PlayLists.Count == 0)
            {
                return;
            }
            TimeSinceLastChecked += dt;
            if (TimeSinceLastChecked >= TimeIntervall)
            {
                TimeSinceLastChecked = 0;
                GameHasControle = MediaPlayer.GameHasControl;
                if (GameHasControle)
                {
                    // Both indexes start at 0, so the first Update carries on the first list
                    // rather than resetting it.
                    if (ActivePlaylist != _LastActivePlaylist)
                    {
                        PlayLists[ActivePlaylist].Update(true);
                    }
                    else
                    {
                        PlayLists[ActivePlaylist].Update(false);
                    }
                    _LastActivePlaylist = ActivePlaylist;
                }
            }
        }
        #endregion
    }
}
