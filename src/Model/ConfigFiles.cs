/*
 * Holds a project's system settings, project data and playlists, and writes them to disk. A
 * configuration starts either from New, which creates fresh objects and marks both parts as
 * present, or from Load, which reads both parts from one file. Load also takes that file's folder
 * as the base path. Save writes both parts into one XML document. Publish writes playlists and
 * makros into subfolders of the base path, then writes the project and system .cfg files beside
 * them. Filepath is the shared base path and is set only by New(string) and Load.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Diagnostics;
using iSMP3Configurator.Helper;

namespace iSMP3Configurator.Model
{
    public class ConfigFiles
    {
        /// <summary>
        /// Publish combines these file names with the base path.
        /// </summary>
        private const string ProjectName = "Project.cfg";
        private const string SystemName = "System.cfg";
        private const string ProjectXML = "Project.xml";

        #region Attributes
        public Project Projectcfg { get; set; }
        public SystemSettings Syscfg { get; set; }
        /// <summary>
        /// After Load, these flags hold the return values of the matching loaders. New sets both to
        /// true.
        /// </summary>
        public bool SystemExist { get; set; }
        public bool ProjectExist { get; set; }
        public bool MakroExist { get; set; }
        public List<Playlist> Playlists { get; set; }
        #endregion
        #region Attributes

        /// <summary>
        /// Stays empty until New(string) or Load runs, so Path.Combine then produces paths relative
        /// to the working directory.
        /// </summary>
        private string Filepath = "";
        #endregion
        #region Methodes
        public ConfigFiles()
        {
        }
        internal void New(string RootPath)
        {
            Filepath = RootPath;
            // Because the parameterless New does not touch Filepath, calling it directly keeps
            // whatever base path was set before.
            New();
        }
        internal void New()
        {
            Projectcfg = new Project();
            Syscfg = new SystemSettings();
            SystemExist = true;
            ProjectExist = true;
            // CreatePlaylists writes Projectcfg.Playlists, not this list.
            Playlists = new List<Playlist>()
                        {
                            new Playlist("default.m3u")
                        }; 

        }

        public void Load(string file)
        {

            // Both loaders get the same full file path. Only its folder is kept as the base for
            // Publish.
            Filepath = Path.GetDirectoryName(file);
            Projectcfg = new Project();
            Syscfg = new SystemSettings();
            SystemExist = Syscfg.Load(file);
            ProjectExist = Projectcfg.Load(file);
        }

        public void ExportProject()
        {

        }

        public void ExportSettings()
        {

        }
   #endregion
        #region Actions
        internal bool CreatePlaylists()
        {
            string base_path = Path.Combine(Filepath, "Playlists");
            bool saved = true;

            try
            {
                if ( !Directory.Exists(base_path)) Directory.CreateDirectory(base_path);
                foreach (var plist in Projectcfg.Playlists)
                {
                    // The &= keeps the loop going after a playlist fails to save, so every
                    // playlist is still tried. For example, if the second of three returns false,
                    // the third is still written and the method returns false. An exception,
                    // however, stops the loop and returns false right away.
                    saved &= plist.SavePlaylist(Path.Combine(base_path, plist.Name + ".m3u"));
                }
            }
            catch (IOException ex)
            {
                Debug.WriteLine(ex.Data);
                return false;
            }
            catch (XmlException ex)
            {
                Debug.WriteLine(ex.Data);
                return false;
            }
            catch (ArgumentException ex)
            {
                Debug.WriteLine(ex.Data);
                return false;
            }
            return saved;
        }

        private bool CreateMakros()
        {
            string base_path = Path.Combine(Filepath, "Makros");

            try
            {
                if (!Directory.Exists(base_path)) Directory.CreateDirectory(base_path);
                foreach (var macro in Projectcfg.Makros)
                {
                    macro.Save(Filepath);
                }
            }
            catch (IOException ex)
            {
                Debug.WriteLine(ex.Data);
                return false;
            }
            catch (XmlException ex)
            {
                Debug.WriteLine(ex.Data);
                return false;
            }
            catch (ArgumentException ex)
            {
                Debug.WriteLine(ex.Data);
                return false;
            }
            return true;
        }

        /// <returns>false if the project file could not be written</returns>
        public bool Save(string filename)
        {
            XmlDocument doc = new XmlDocument();
            doc.AppendChild(doc.CreateXmlDeclaration("1.0", "utf-8", "yes"));
            // The root element gets three branches: SystemSettings, Project and Makros. The first
            // two are then filled by the matching Save calls.
            doc.AppendChild(doc.CreateComment(" lordaRix iSMP3_v2 project "));
            doc.AppendChild(doc.CreateElement("iSMP3"));
            XmlElement XMLSys = doc.DocumentElement.GetXmlBranch("SystemSettings", true);
            XmlElement XMLProj = doc.DocumentElement.GetXmlBranch("Project", true);
            doc.DocumentElement.GetXmlBranch("Makros", true);
            Syscfg.Save(XMLSys);
            Projectcfg.Save(XMLProj);
            try
            {
                // Only the disk write is guarded here. Exceptions thrown by the two Save calls
                // above reach the caller.
                doc.Save(filename);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine(ex.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// To export the actual configuration, playlists and makros to the disk
        /// </summary>
        /// <returns>false if a playlist or makro could not be written</returns>
        internal bool Publish()
        {
            // Both steps run before their results are combined, so a failed playlist does not stop
            // the makros from being written.
            bool playlists = CreatePlaylists();
            bool makros = CreateMakros();
            // The results of the two .cfg writes do not affect the returned value.
            Projectcfg.Publish(Path.Combine(Filepath, ProjectName));
            Syscfg.Publish(Path.Combine(Filepath, SystemName));
            return playlists && makros;
        }

        /// <summary>
        /// Makes one Playlist per file in the Playlists subfolder. Any exception is swallowed: a
        /// missing folder gives an empty list, and a failing Playlist constructor leaves only the
        /// entries added before it.
        /// </summary>
        List<Playlist> GetPlaylists(string path)
        {
            List<Playlist> ret = new List<Playlist>();
            try
            {
                string[] files = System.IO.Directory.GetFiles(Path.Combine(path, "Playlists"));

                foreach (string file in files)
                {
                    ret.Add(new Playlist(file));
                }
            }
            catch (Exception)
            {


            }
            return ret;
        }
        #endregion
    }
}
