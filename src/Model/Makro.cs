using System;
using System.IO;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Text.RegularExpressions;
using System.Net;

namespace iSMP3Configurator.Model
{
    /// <summary>
    /// Provides properties for Makro Objects. A Makro consists of one or move valid commands. 
    /// </summary>
    public class Makro
    {
        #region Fields

        /// <summary>
        /// Both reading and writing combine this folder name under the caller's path; each file is
        /// named InternalName plus ".mkr".
        /// </summary>
        private const string MakroDir = "Makros";

        private string visibleName;

        private string internalName;

        /// <summary>
        /// Stays null after the single-argument constructor until Load or the setter fills it; Save
        /// enumerates it without a null check.
        /// </summary>
        private ObservableCollection<UniqueListItemObject> commands;

        #endregion

        #region Methodenstatisch

        /// <summary>
        /// Converts Urls to an url a Player normally understands
        /// </summary>
        /// <param name="StreamFromUrl"></param>
        /// <returns></returns>
        public static string UrlToMp3v2(string StreamFromUrl)
        {
            Uri u;
            string s1;
            try
            {
                Regex rx = new Regex("http://[^\"]*");
                Match m1 = rx.Match(StreamFromUrl);
                if (!m1.Success) return "radio";
                string matchedurl = m1.Value;
                u = new Uri(matchedurl);
                // Uri.AbsolutePath and Uri.Host leave out port, query and fragment, so none of
                // them reach the stored line.
                string path = u.AbsolutePath;
                string host = u.Host;
                IPAddress addr;
                string iphostaddress;
                // A literal IP host is used as is; otherwise DNS is asked and the first returned
                // address is taken.
                if (IPAddress.TryParse(host, out addr))
                {
                    iphostaddress = host;
                }
                else
                {
                    try
                    {
                        var myhost = Dns.GetHostEntry(host);
                        iphostaddress = myhost.AddressList[0].ToString();
                    }
                    catch (System.Net.Sockets.SocketException)
                    {
                        // not resolvable here: keep the stream's path and host without an ip address
                        iphostaddress = string.Empty;
                    }
                }
                s1 = "radio IP=" + iphostaddress + " URL=" + path + " HOST=" + host;
            }
            catch (Exception )
            {
                // Any other failure, such as a malformed URI, gives plain "radio", which
                // Mp3v2ToUrl later turns into bare "connect".
                s1 = "radio";
            }

            return s1;
        }

        /// <summary>
        /// Converts mp3 v2 Urls back to urls which are reachable
        /// from the app
        /// </summary>
        /// <param name="StreamFromUrl"></param>
        /// <returns></returns>
        public static string Mp3v2ToUrl(string StreamFromUrl)
        {
            
            string s = "connect";
            try
            {
                // Each key must follow whitespace and captures up to the next whitespace; if IP,
                // URL or HOST is absent the method returns bare "connect".
                Regex rx = new Regex(@"\sIP=([^\s]*)");
                Match m = rx.Match(StreamFromUrl);
                if ((!m.Success) || (m.Groups.Count == 0))
                {
                    Console.WriteLine("error IP");
                    return "connect";
                }
                string ip = m.Groups[1].Value;
                rx = new Regex(@"\sURL=([^\s]*)");
                m = rx.Match(StreamFromUrl);
                if ((!m.Success) || (m.Groups.Count == 0))
                {
                    Console.WriteLine("error URL");
                    return "connect";
                }
                string url = m.Groups[1].Value;
                rx = new Regex(@"\sHOST=([^\s]*)");
                m = rx.Match(StreamFromUrl);
                if ((!m.Success) || (m.Groups.Count == 0))
                {
                    Console.WriteLine("error HOST");
                    return "connect";
                }
                string host = m.Groups[1].Value;
                // Without hostname take ip address
                if (string.IsNullOrWhiteSpace(host))
                    host = ip;
                s = s + " http://" + host + url;
            }
            catch (Exception)
            {
                s = "connect";
            }
            
            return s;
        }


        #endregion //Methodenstatisch

        #region PropertyPatternenabhängig
            /// <summary>
            /// The user readable name of the Makro
            /// </summary>
        public string VisibleName { get { return visibleName; } private set { visibleName = value; } }
            /// <summary>
            /// the filename which will be saved (without extension!)
            /// </summary>
        public string InternalName { get { return internalName; } private set { internalName = value; } }
            /// <summary>
            /// The commands which runs as Makro
            /// </summary>
        public ObservableCollection<UniqueListItemObject> Commands { get { return commands; } set { commands = value; } }

        #endregion //PropertyPatternenabhängig

        #region Konstruktoren

        /// <summary>
        /// The display name is derived here, so an internal name that fits none of the rules in
        /// DetermineVisibleName makes construction throw.
        /// </summary>
        public Makro(string internalName)
        {
            this.InternalName = internalName;
            this.VisibleName = DetermineVisibleName(internalName);
        }

        public Makro(string internalName, ObservableCollection<UniqueListItemObject> cmds)
            :this(internalName)
        {
            this.Commands = cmds;
        }

        /// <summary>
        /// "key1" to "key4" in any case map to BUTTON1 to BUTTON4; any other name drops its first
        /// three characters and subtracts 4 from the number, so "key7" gives "KEY3", while a
        /// non-numeric suffix or a name shorter than three characters throws.
        /// </summary>
        private string DetermineVisibleName(string InternalName)
        {
            if (string.Compare(InternalName, "key1", StringComparison.InvariantCultureIgnoreCase) == 0)
                return "BUTTON1";
            else if (string.Compare(InternalName, "key2", StringComparison.InvariantCultureIgnoreCase) == 0)
                return "BUTTON2";
            else if (string.Compare(InternalName, "key3", StringComparison.InvariantCultureIgnoreCase) == 0)
                return "BUTTON3";
            else if (string.Compare(InternalName, "key4", StringComparison.InvariantCultureIgnoreCase) == 0)
                return "BUTTON4";
            else
            {
                string s = InternalName.Substring(3);
                int number = int.Parse(s);
                return "KEY" + (number - 4).ToString();
            }
        }

        #endregion //Konstruktoren

        #region Methoden

        /// <summary>
        /// As an iterator this body runs only on enumeration, so the IOException for a missing
        /// folder surfaces at the first MoveNext, not at the call.
        /// </summary>
        public static IEnumerable<Makro> GetAllMakros(string filepath)
        {
            string makrodir = Path.Combine(filepath, MakroDir);
            if (!Directory.Exists(makrodir)) throw new System.IO.IOException();

           

            foreach (var makro in Directory.GetFiles(makrodir))
            {
                //files with directories may exist on the disk, omitt them
                if (makro.IsMkroFile()) // only *.mkr-Files)
                {
                    string internalname = Path.GetFileNameWithoutExtension(makro);
                    using (StreamReader sr = new StreamReader(makro))
                    {
                        ObservableCollection<UniqueListItemObject> ucl = new ObservableCollection<UniqueListItemObject>(); // unique command list
                        // Lines split on the platform newline and blank lines are dropped; "radio"
                        // lines are kept in their stored form here.
                        string[] commands = sr.ReadToEnd().Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
                        foreach (string command in commands)
                            ucl.Add(new UniqueListItemObject(command));
                        // The reader stays open until the caller advances or disposes the
                        // enumerator.
                        yield return new Makro(internalname, ucl);
                    }
                }
            }
        }

        /// <summary>
        /// The Makros folder must already exist, because CreateText does not create it; an existing
        /// file is deleted and fully rewritten.
        /// </summary>
        public void Save(string filepath)
        {
            string file = Path.Combine(filepath, MakroDir, InternalName+".mkr");
            if (File.Exists(file))
                File.Delete(file);
            using (var sw = File.CreateText(file))
            {
                foreach (UniqueListItemObject command in Commands)
                {
                    // Only commands beginning with "connect", in any case, are converted; all
                    // others are written as they are.
                    if (command.Text.StartsWith("connect", StringComparison.InvariantCultureIgnoreCase))
                    {
                        string newurl = UrlToMp3v2(command.Text);
                        sw.WriteLine(newurl);
                    }
                    else
                        sw.WriteLine(command);
                }
            }
        }

        public void Load(string filepath)
        {
            // Without the folder, Commands is left as it was.
            if (!Directory.Exists(Path.Combine(filepath, MakroDir)))
                return;

            try
            {
                // Commands is replaced before reading, so a missing or unreadable file leaves it
                // empty or partly filled, with the error only sent to debug output.
                Commands = new ObservableCollection<UniqueListItemObject>();
                using (var sr = new StreamReader(Path.Combine(filepath, MakroDir, InternalName + ".mkr")))
                {
                    var commands = sr.ReadToEnd().Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
                    foreach (var command in commands)
                    {
                        if (command.StartsWith("radio", StringComparison.InvariantCultureIgnoreCase))
                        {
                            string newurl = Mp3v2ToUrl(command);
                            Commands.Add(new UniqueListItemObject(newurl));
                        }
                        else
                            Commands.Add(new UniqueListItemObject(command));

                    }
                }
            }
            catch (Exception e)
            {
                System.Diagnostics.Debug.WriteLine(e.Message);
            }
        }
        #endregion //Methoden
    }

    
}
