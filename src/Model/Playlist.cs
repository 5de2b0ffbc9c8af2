using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows.Controls;

namespace iSMP3Configurator.Model
{/// <summary>
    /// A class for handling a playlist.
    /// </summary>
    /// <remarks>
    /// The playlist itself is a Plain ASCII Text File with the extension .m3u.
    /// Each line contains the mp3 file of a song, the filepath is the its relative path to the playlist.
    /// From the <see cref="https://en.wikipedia.org/wiki/M3U"/> site:
    /// "M3U was originally used to organize playlists for the Winamp media player. 
    /// Extended M3U added some additional directives for Winamp. One of those directives to look for is #EXTINF:
    /// </remarks> 
    public class Playlist
    {
        public const string DEFAULTEXT = ".m3u";
        /// <summary>
        /// The playlist name without extension.
        /// </summary>
        private string name;
        private string fullname;
        private bool exists;

        public string Name { get { return name; } set { name = value; } }
        public string FullName { get { return fullname; } set { fullname = value; } }
        public bool PlaylistExist { get { return exists; } set { exists = value; } }

        

        private ObservableCollection<AudioFile> audiotracks = new ObservableCollection<AudioFile>();
        public ObservableCollection<AudioFile> AudioTracks { get { return audiotracks; } set { audiotracks = value; } }  


       
        public Playlist()
        {
            // Unlike the path constructor, Name keeps the extension here and no tracks are read.
            this.Name = "default.m3u";
            this.FullName = ".\\Audio\\default.m3u";
            // creation of a new playlist
        }

        public Playlist(string fullname)
        {
            
            try
            {
                FileInfo fi = new FileInfo(fullname);
                // An extension shorter than four characters, dot included, counts as none.
                // Example: "party" becomes "party.m3u", and "party.mp" becomes "party.mp.m3u".
                if (fi.Extension.Length < 4)
                {
                    fullname += DEFAULTEXT;
                    fi = new FileInfo(fullname);
                }
                // Name is the file name without its extension: C:\Audio\party.m3u gives "party".
                this.Name = fi.Name.Remove(fi.Name.Length - fi.Extension.Length, fi.Extension.Length);
                PlaylistExist = fi.Exists;            
            }
            catch
            {
                // An invalid path lands here. FullName is still assigned below, and
                // GetPlaylistFiles then finds no file for it.
                Name = "ERROR";
                PlaylistExist = false;
            }

            this.FullName = fullname;
            GetPlaylistFiles();  
        }

        /// <summary>
        /// Saves the stored audiofiles to a m3u file.
        /// </summary>
        /// <param name="filename">The name of the file</param>
        /// <returns></returns>
        public bool SavePlaylist(string filename)
        {
            try
            {
                if (File.Exists(filename))
                    File.Delete(filename);
                using (var sw = File.CreateText(filename))
                {
                    sw.WriteLine("//PlaylistFile iSMP3");
                    foreach (AudioFile af in this.AudioTracks)
                    {
                        
                        string path = af.Parent;
                        string filepath = af.FullName;
                        // Keeps the path from the last folder of Parent onward. Example: Parent
                        // C:\Music\Rock and FullName C:\Music\Rock\song.mp3 give Rock\song.mp3. A
                        // Parent without a backslash keeps the whole FullName.
                        string relativepath = filepath.Substring(path.LastIndexOf('\\') + 1);
                        sw.WriteLine(relativepath);
                    }
                }
            }
            catch
            {
                // Any failure, including one after the old file was deleted, is reported only as
                // false.
                return false;
            }
            return true;
        }

        private void GetPlaylistFiles()
        {
            // Cleared first so that a missing file leaves an empty list rather than stale tracks.
            AudioTracks.Clear();
            if (!File.Exists(FullName))
                return;
            
            string[] lines = File.ReadAllLines(FullName);
            foreach (string line in lines)
            {
                string temp = iSHelper.StripComments(line);
                if (!string.IsNullOrWhiteSpace(temp))
                    AudioTracks.Add(new AudioFile(temp));                
            }            
        }
    }
}
