/*
 * Holds one audio track's path in FileName and a separate short display name; the constructor that
 * takes a path stores it unchanged and leaves ShortName unset.
 */
using iSMP3Configurator.Model.FileTransfer;

namespace iSMP3Configurator.Model
{
    public class AudioFile : FileSystemEntry
    {
        private string artist;
        private string title;
        private double duration;
        private string fileName;
        private string shortName;

        public string FileName
        {
            get
            {
                return fileName;
            }
            set
            {
                fileName = value;
            }
        }

        public string ShortName
        {
            get { return shortName; }
            set { shortName = value; }
        }

        public AudioFile()
        {
            
        }

        /// <summary>
        /// The argument goes into FileName as given; it is not checked or made absolute.
        /// </summary>
        public AudioFile(string fullpath)
        {
            FileName = fullpath;
        }
    }
}
