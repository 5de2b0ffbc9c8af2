/*
 * Holds the whole editable configuration of a player device: project metadata, playback flags,
 * volume, stream URL, playlists, scheduled events, key assignments and macros, all exposed as
 * properties for data binding. The constructor builds a default setup with twenty macros, each
 * bound to one key. Save writes this state as child elements of a caller-supplied XmlElement, and
 * the public Load reads a file and passes the document to the private Load, which clears the
 * collections and refills them. Publish writes a flat text file of slash-separated commands, and
 * OpenPlain parses such a file back into events, keys, flags and the current playlist. During XML
 * loading, macros are read before events and keys because both resolve their macro references by
 * name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Collections.ObjectModel;

namespace iSMP3Configurator.Model
{
    /******************************************************************************************
     * class Project,
     * containing the complete ISM application project data that to be edited 
     * from data binding controls - all data are encapsulated here. It is the 'M' 
     * in the MVMM concept
     ******************************************************************************************/
    public class Project
    {
        // private parameters
        private string config_name;
        private string config_author;
        private string config_description;
        private string config_date;
        private string config_version;
        private string config_company;
        /// <summary>
        /// Playback flags that Save writes as SetContinue, SetLoop, SetAutoStart, SetRandom and
        /// SetAutoStartStream. Publish writes all of them except the stream flag.
        /// </summary>
        private bool continue_flag;
        private bool loop_flag;
        private bool autostart_flag;
        private bool random_flag;
        private bool autostart_stream_flag;
        /// <summary>
        /// Defaults to 80 in New, and Load also uses 80 when no Volume element exists. No range is
        /// enforced here.
        /// </summary>
        private int volume;

        private string stream_from_url;

        /// <summary>
        /// New replaces this right away with its own default.m3u instance and adds that instance to
        /// the playlists, so this initial object never ends up in the collection.
        /// </summary>
        private Playlist current_playlist = new Playlist("default.m3u");
        private DateTime current_time;

        /// <summary>
        /// Stays null only until New runs. After that the Playlists setter refuses null, so the
        /// property never returns null.
        /// </summary>
        private ObservableCollection<Playlist> playlists = null;
        /// <summary>
        /// These collections are cleared and refilled in place by Load and OpenPlain, so bound
        /// views keep the same instances. They are replaced only by New or by an outside caller
        /// using the setters.
        /// </summary>
        private ObservableCollection<TimeEvent> timeevents;
        private ObservableCollection<DayTimeEvent> daytimeevents;
        private ObservableCollection<DateTimeEvent> datetimeevents;
        private ObservableCollection<KeyFunctions> keyfunctions;
        private ObservableCollection<Makro> makros;



        /*
         * Current settings of project and device startup paramters
         */
        public string ConfigName
        {
            get { return config_name; }
            private set { config_name = value; }
        }

        public string ConfigAuthor
        {
            get { return config_author; }
            set { config_author = value; }
        }

        public string ConfigDescription
        {
            get { return config_description; }
            set { config_description = value; }
        }

        public string ConfigDate
        {
            get { return config_date; }
            // Set only by Save, which stamps the current time on each save. Load does not read the
            // Date element back.
            private set { config_date = value; }
        }

        public string ConfigVersion
        {
            get { return config_version; }
            set { config_version = value; }
        }

        public string ConfigCompany
        {
            get { return config_company; }
            set { config_company = value; }
        }

        public bool ContinueFlag
        {
            get
            {
                return continue_flag;
            }
            set
            {
                continue_flag = value;
            }
        }
        public bool LoopFlag
        {
            get
            {
                return loop_flag;
            }
            set
            {
                loop_flag = value;
            }

        }
        public bool AutoStart
        {
            get
            {
                return autostart_flag;
            }
            set
            {
                autostart_flag = value;
            }

        }


        public bool RandomFlag
        {
            get
            {
                return random_flag;
            }
            set
            {
                random_flag = value;
            }


        }

        public int Volume
        {
            get
            {
                return volume;
            }
            set
            {
                volume = value;
            }
        }

        public bool AutoStartStream
        {
            get
            {
                return autostart_stream_flag;
            }
            set
            {
                autostart_stream_flag = value;
            }
        }

        public string StreamFromUrl
        {
            get
            {
                return stream_from_url;
            }
            set
            {
                stream_from_url = value;
            }
        }

        /// <summary>
        /// May become null after OpenPlain when no LoadPlaylist line follows, or after Load when no
        /// loaded playlist has a matching name. Save and Publish both check for null.
        /// </summary>
        public Playlist CurrentPlaylist
        {
            get
            {
                return this.current_playlist;
            }
            set
            {
                this.current_playlist = value;

            }
        }

        public ObservableCollection<Playlist> Playlists
        {
            get
            {
                return this.playlists;
            }
            set
            {
                // Ignores null and assignments of the same instance, so the collection can't be
                // set to null through this property.
                if (this.playlists != value && value != null)
                {
                    this.playlists = value;
                }
            }
        }

        public DateTime CurrentTime
        {
            get
            {
                return current_time;
            }
            set
            {
                current_time = value;
            }
        }

        public ObservableCollection<TimeEvent> TimeEvents
        {
            get
            {
                return timeevents;
            }
            set
            {
                timeevents = value;
            }
        }

        public ObservableCollection<DayTimeEvent> DayTimeEvents
        {
            get
            {
                return daytimeevents;
            }
            set
            {
                daytimeevents = value;
            }
        }

        public ObservableCollection<DateTimeEvent> DateTimeEvents
        {
            get
            {
                return datetimeevents;
            }
            set
            {
                datetimeevents = value;
            }
        }


        public ObservableCollection<KeyFunctions> KeyFunctions
        {
            get
            {
                return keyfunctions;
            }
            set
            {
                keyfunctions = value;
            }
        }

        public ObservableCollection<Makro> Makros
        {
            get
            {
                return makros;
            }
            set
            {
                makros = value;
            }
        }

        /// <summary>
        /// Every new Project starts from the default setup built by New.
        /// </summary>
        public Project()
        {
            this.New();
        }


        /// <summary>
        /// Builds the default device setup that the constructor relies on. It creates fresh
        /// collections rather than clearing existing ones.
        /// </summary>
        private void New()
        {
            // create default setup
            ContinueFlag = true;
            LoopFlag = false;
            AutoStart = false;
            AutoStartStream = false;
            RandomFlag = false;
            // Matches the fallback Load uses when the Volume element is missing.
            Volume = 80;

            // CurrentPlaylist and the single entry in Playlists are the same object.
            CurrentPlaylist = new Playlist("default.m3u");
            Playlists = new ObservableCollection<Playlist>();
            Playlists.Add(CurrentPlaylist);

            StreamFromUrl = "http://";

            // create default Makros & Keys
            Makros = new ObservableCollection<Makro>();
            this.KeyFunctions = new ObservableCollection<KeyFunctions>();
            // Creates twenty macros, KEY1 to KEY20, each with one PlayTrack command cycling
            // through tracks 1 to 4. For example, i=1 gives PlayTrack/1, i=4 gives PlayTrack/4,
            // i=5 wraps to PlayTrack/1, and i=20 gives PlayTrack/4.
            for (int i = 1; i <= 20; i++)
            {
                ObservableCollection<UniqueListItemObject> tr = new ObservableCollection<UniqueListItemObject>();
                tr.Add(new UniqueListItemObject("PlayTrack/" + (((i - 1) % 4) + 1)));

                Makro m = new Makro("KEY" + i, tr);
                Makros.Add(m);

                // Key i is bound to macro KEYi by the same object reference held in Makros.
                KeyFunctions kf1 = new KeyFunctions(i, m);
                this.KeyFunctions.Add(kf1);
            }

            // create default entries
            this.DateTimeEvents = new ObservableCollection<DateTimeEvent>();
            // All three default events use the current moment and run macro KEY5, found by name.
            // The loop above always creates KEY5, so the lookup finds it.
            this.DateTimeEvents.Add(new DateTimeEvent((DateTime.Now), (from m in Makros where m.InternalName == "KEY5" select m).FirstOrDefault()));
            this.DayTimeEvents = new ObservableCollection<DayTimeEvent>();
            // The day-of-week event defaults to today's weekday.
            this.DayTimeEvents.Add(new DayTimeEvent(DateTime.Now.DayOfWeek, (DateTime.Now), (from m in Makros where m.InternalName == "KEY5" select m).FirstOrDefault()));
            this.TimeEvents = new ObservableCollection<TimeEvent>();
            this.TimeEvents.Add(new TimeEvent((DateTime.Now), (from m in Makros where m.InternalName == "KEY5" select m).FirstOrDefault()));


        }

        /*
         * Open XML type project file containing all data            
         */
        public bool Load(string FileName)
        {
            // A missing file, malformed XML or a bad path argument is written to debug output and
            // reported as false. In those cases the private overload is never reached and the
            // project is left unchanged.
            XmlDocument ProjectXML = new XmlDocument();
            // Stops external resources such as DTDs from being resolved while the document is
            // parsed.
            ProjectXML.XmlResolver = null;
            try
            {
                ProjectXML.Load(FileName);
            }
            catch (System.IO.IOException e)
            {
                System.Diagnostics.Debug.WriteLine(e.Data);
                return false;
            }
            catch (System.Xml.XmlException e)
            {
                System.Diagnostics.Debug.WriteLine(e.Data);
                return false;
            }
            catch (ArgumentException e)
            {
                System.Diagnostics.Debug.WriteLine(e.Data);
                return false;
            }
            // Structure checks and the actual reading of values happen in the private overload.
            return Load(ProjectXML);

        }


        /// <summary>
        /// Replaces the given element's content with the full project. The element's owner document
        /// creates every node, and writing that document to disk is left to the caller.
        /// </summary>
        public void Save(XmlElement ProjectInfo)
        {
            XmlDocument ProjectXML = ProjectInfo.OwnerDocument;
            // XmlElement.RemoveAll drops both the old child nodes and the element's attributes
            // before the new content is built.
            ProjectInfo.RemoveAll(); // delete all old content

            XmlElement el;

            // General Project Information */
            ProjectInfo.AppendChild(el = ProjectXML.CreateElement("Author"));
            el.InnerText = ConfigAuthor;
            ProjectInfo.AppendChild(el = ProjectXML.CreateElement("Description"));
            el.InnerText = ConfigDescription;
            ProjectInfo.AppendChild(el = ProjectXML.CreateElement("Date"));
            // Saving updates ConfigDate as a side effect. The invariant culture keeps the text
            // independent of the machine's locale.
            ConfigDate = DateTime.Now.ToString(System.Globalization.CultureInfo.InvariantCulture);
            el.InnerText = ConfigDate;
            ProjectInfo.AppendChild(el = ProjectXML.CreateElement("Version"));
            el.InnerText = ConfigVersion;
            ProjectInfo.AppendChild(el = ProjectXML.CreateElement("Company"));
            el.InnerText = ConfigCompany;


            ProjectInfo.AppendChild(el = ProjectXML.CreateElement("Settings"));

            XmlElement item;

            el.AppendChild(item = ProjectXML.CreateElement("SetContinue"));
            // Booleans are written in lower case ("true"/"false"), a form XmlConvert.ToBoolean in
            // Load accepts.
            item.InnerText = ContinueFlag.ToString().ToLower();

            el.AppendChild(item = ProjectXML.CreateElement("SetLoop"));
            item.InnerText = LoopFlag.ToString().ToLower();

            el.AppendChild(item = ProjectXML.CreateElement("SetAutoStart"));
            item.InnerText = AutoStart.ToString().ToLower();

            el.AppendChild(item = ProjectXML.CreateElement("SetAutoStartStream"));
            item.InnerText = AutoStartStream.ToString().ToLower();

            el.AppendChild(item = ProjectXML.CreateElement("StreamFromUrl"));
            item.InnerText = StreamFromUrl;

            el.AppendChild(item = ProjectXML.CreateElement("SetRandom"));
            item.InnerText = RandomFlag.ToString().ToLower();
            el.AppendChild(item = ProjectXML.CreateElement("Volume"));
            item.InnerText = Volume.ToString();

            el.AppendChild(item = ProjectXML.CreateElement("CurrentPlaylist"));
            // Load passes this text to the Playlist constructor and then uses only that object's
            // Name to pick the matching entry from the loaded playlists.
            if (CurrentPlaylist != null)
            {
                item.InnerText = CurrentPlaylist.FullName;
            }
            else
            {
                item.InnerText = "";
            }

            // Scheduler Events */
            ProjectInfo.AppendChild(el = ProjectXML.CreateElement("Scheduler"));

            // Each scheduler group is one container element with one child per event. Events store
            // their data as attributes and refer to their macro by InternalName, so every event
            // needs a non-null MakroCmd here.
            el.AppendChild(item = ProjectXML.CreateElement("DayTimeEvent"));
            XmlElement item2, item3;
            XmlAttribute itema;

            // store all DayTimeEvent
            foreach (DayTimeEvent e in this.DayTimeEvents)
            {
                item.AppendChild(item2 = ProjectXML.CreateElement("SetDayTimeEvent"));
                item2.Attributes.Append(itema = item2.OwnerDocument.CreateAttribute("Day"));
                // The enum name, such as "Monday", is written here, and Load parses it back with a
                // case-insensitive Enum.Parse.
                itema.Value = e.EvtDay.ToString();
                item2.Attributes.Append(itema = item2.OwnerDocument.CreateAttribute("Time"));
                // Local mode writes the full date and time with the local offset, and Load reads
                // it back with the same mode.
                itema.Value = XmlConvert.ToString(e.EvtTime, XmlDateTimeSerializationMode.Local);
                item2.Attributes.Append(itema = item2.OwnerDocument.CreateAttribute("Function"));
                itema.Value = e.MakroCmd.InternalName;
            }

            el.AppendChild(item = ProjectXML.CreateElement("DateTimeEvent"));

            // store all DateTimeEvent
            foreach (DateTimeEvent e in this.DateTimeEvents)
            {
                item.AppendChild(item2 = ProjectXML.CreateElement("SetDateTimeEvent"));
                item2.Attributes.Append(itema = item2.OwnerDocument.CreateAttribute("Date"));
                itema.Value = XmlConvert.ToString(e.EvtDate, XmlDateTimeSerializationMode.Local);
                item2.Attributes.Append(itema = item2.OwnerDocument.CreateAttribute("Function"));
                itema.Value = e.MakroCmd.InternalName;
            }

            el.AppendChild(item = ProjectXML.CreateElement("TimeEvent"));

            // store all TimeEvents
            foreach (TimeEvent e in this.TimeEvents)
            {
                // SetTimeEvent 122000 KEY7
                item.AppendChild(item2 = ProjectXML.CreateElement("SetTimeEvent"));
                item2.Attributes.Append(itema = item2.OwnerDocument.CreateAttribute("Time"));
                itema.Value = XmlConvert.ToString(e.EvtTime, XmlDateTimeSerializationMode.Local);
                item2.Attributes.Append(itema = item2.OwnerDocument.CreateAttribute("Function"));
                itema.Value = e.MakroCmd.InternalName;
            }


            // Key Functions */
            ProjectInfo.AppendChild(el = ProjectXML.CreateElement("Keys"));
            // Each key stores its numeric ID and display name as attributes and its macro name as
            // the element text.
            foreach (KeyFunctions k in this.KeyFunctions)
            {
                el.AppendChild(item2 = ProjectXML.CreateElement("Key"));
                item2.Attributes.Append(itema = item2.OwnerDocument.CreateAttribute("KeyID"));
                itema.Value = k.KeyID.ToString();

                item2.Attributes.Append(itema = item2.OwnerDocument.CreateAttribute("KeyName"));
                itema.Value = k.VisibleName;

                item2.InnerText = k.MakroCmd.InternalName;
            }

            //Macros */
            ProjectInfo.AppendChild(el = ProjectXML.CreateElement("Makros"));
            // Each macro becomes a Makro element with one Function child per command, in list
            // order. Load rebuilds the commands in the same order.
            foreach (Makro M in Makros)
            {
                el.AppendChild(item2 = ProjectXML.CreateElement("Makro"));
                item2.Attributes.Append(itema = item2.OwnerDocument.CreateAttribute("Name"));
                itema.Value = M.InternalName;

                foreach (UniqueListItemObject c in M.Commands)
                {
                    item2.AppendChild(item3 = ProjectXML.CreateElement("Function"));
                    item3.InnerText = c.Text;
                }

            }

            //PlayLists */
            ProjectInfo.AppendChild(el = ProjectXML.CreateElement("Playlists"));
            // Each playlist keeps Name, FullName and an Exist flag. Every track becomes a File
            // element whose Fullname attribute, with a lower-case n, holds the path and whose text
            // holds the display name.
            foreach (Playlist List in this.Playlists)
            {
                el.AppendChild(item2 = ProjectXML.CreateElement("Playlist"));
                item2.Attributes.Append(itema = item2.OwnerDocument.CreateAttribute("Name"));
                itema.Value = List.Name;
                item2.Attributes.Append(itema = item2.OwnerDocument.CreateAttribute("FullName"));
                itema.Value = List.FullName;
                item2.Attributes.Append(itema = item2.OwnerDocument.CreateAttribute("Exist"));
                itema.Value = List.PlaylistExist.ToString();

                foreach (AudioFile track in List.AudioTracks)
                {
                    item2.AppendChild(item3 = ProjectXML.CreateElement("File"));
                    item3.Attributes.Append(itema = item2.OwnerDocument.CreateAttribute("Fullname"));
                    itema.Value = track.FullName;
                    item3.InnerText = track.Name;
                }

            }


        }


        /// <summary>
        /// Requires a root element named iSMP3. The Project child under it is used without a null
        /// check, so a missing Project raises a NullReferenceException, which is caught below and
        /// gives false.
        /// </summary>
        private bool Load(XmlDocument ProjectXML)
        {
            if (ProjectXML["iSMP3"] == null)
                return false;

            try
            {
                // All collections are cleared before anything is read. If reading fails later, the
                // method returns false and keeps whatever had been added up to that point.
                this.KeyFunctions.Clear();
                this.Makros.Clear();
                this.DateTimeEvents.Clear();
                this.TimeEvents.Clear();
                this.DayTimeEvents.Clear();
                this.Playlists.Clear();
                // General Settings */
                XmlElement info = ProjectXML.DocumentElement["Project"];
                // A missing metadata element becomes an empty string rather than null.
                ConfigAuthor = (info["Author"] != null ? info["Author"].InnerText : "");
                ConfigDescription = (info["Description"] != null ? info["Description"].InnerText : "");
                ConfigVersion = (info["Version"] != null ? info["Version"].InnerText : "");
                ConfigCompany = (info["Company"] != null ? info["Company"].InnerText : "");

                // Settings is fetched through ExtensionMethods.GetXmlBranch. Each read below falls
                // back to a default when its child element is absent.
                XmlElement el = ExtensionMethods.GetXmlBranch(ProjectXML.DocumentElement["Project"], "Settings", false); // check for empty branch
                XmlElement item;
                item = el["SetContinue"];
                // XmlConvert.ToBoolean accepts true, false, 1 or 0. Any other text throws
                // FormatException, which makes Load return false.
                ContinueFlag = (item != null ? XmlConvert.ToBoolean(item.InnerText.ToLower()) : false);
                item = el["SetLoop"];
                LoopFlag = (item != null ? XmlConvert.ToBoolean(item.InnerText.ToLower()) : false);
                item = el["SetAutoStart"];
                AutoStart = (item != null ? XmlConvert.ToBoolean(item.InnerText.ToLower()) : false);
                item = el["SetAutoStartStream"];
                AutoStartStream = (item != null ? XmlConvert.ToBoolean(item.InnerText.ToLower()) : false);

                item = el["StreamFromUrl"];
                StreamFromUrl = (item != null ? item.InnerText : "http://");

                item = el["SetRandom"];
                RandomFlag = (item != null ? XmlConvert.ToBoolean(item.InnerText.ToLower()) : false);
                item = el["Volume"];
                // Falls back to 80 when the element is absent. Non-numeric text throws
                // FormatException.
                Volume = (item != null ? XmlConvert.ToInt32(item.InnerText.ToLower()) : 80);
                item = el["CurrentPlaylist"];
                // This is a temporary object whose Name is used only for the lookup at the end of
                // the method.
                CurrentPlaylist = (item != null ? new Playlist(item.InnerText) : new Playlist());


                // Makros */
                el = ExtensionMethods.GetXmlBranch(ProjectXML.DocumentElement["Project"], "Makros", false); // check for empty branch
                // Macros are loaded first because the events and keys below look up their macros
                // in this collection by name. If two Makro elements share a Name, the first one
                // wins and later ones are skipped. A Makro element without a Name attribute raises
                // a NullReferenceException, caught below.
                foreach (XmlElement item1 in el) // items contain Key elements
                {

                    // only add this makro if it doesn't already exist
                    if (Makros.FirstOrDefault(m => m.InternalName == item1.Attributes["Name"].Value) == null)
                    {
                        string Name = item1.Attributes["Name"].Value;
                        ObservableCollection<UniqueListItemObject> Commands = new ObservableCollection<UniqueListItemObject>();

                        // Each child element's text becomes one command, in document order.
                        foreach (XmlElement item2 in item1) // items contain Key elements
                        {
                            Commands.Add(new UniqueListItemObject(item2.InnerText));
                        }

                        Makros.Add(new Makro(Name, Commands));
                    }
                }


                // Scheduler Events */
                el = ExtensionMethods.GetXmlBranch(ProjectXML.DocumentElement["Project"], "Scheduler", false); // check for empty branch

                // Each event group is optional, and a missing group simply adds no events.
                if (el["DateTimeEvent"] != null)
                {
                    foreach (XmlElement item1 in el["DateTimeEvent"]) // items contain Key elements
                    {
                        // If the Function attribute names no loaded macro, FirstOrDefault returns
                        // null and the event is added with a null macro.
                        DateTimeEvent datetimeevent = new DateTimeEvent(XmlConvert.ToDateTime(item1.Attributes["Date"].Value, XmlDateTimeSerializationMode.Local), Makros.FirstOrDefault(m => m.InternalName == item1.Attributes["Function"].Value));
                        DateTimeEvents.Add(datetimeevent);
                    }
                }
                if (el["DayTimeEvent"] != null)
                {
                    foreach (XmlElement item1 in el["DayTimeEvent"]) // items contain Key elements
                    {
                        // The day name is parsed case-insensitively, so "Monday" and "monday" both
                        // give DayOfWeek.Monday. An unknown name throws ArgumentException and Load
                        // returns false.
                        DayTimeEvent daytimeevent = new DayTimeEvent((DayOfWeek)Enum.Parse(typeof(DayOfWeek), item1.Attributes["Day"].Value, true), XmlConvert.ToDateTime(item1.Attributes["Time"].Value, XmlDateTimeSerializationMode.Local), Makros.FirstOrDefault(m => m.InternalName == item1.Attributes["Function"].Value));
                        DayTimeEvents.Add(daytimeevent);
                    }
                }

                if (el["TimeEvent"] != null)
                {
                    foreach (XmlElement item1 in el["TimeEvent"]) // items contain Key elements
                    {
                        // The time is read with the same Local mode that Save used to write it.
                        TimeEvent timeevent = new TimeEvent(XmlConvert.ToDateTime(item1.Attributes["Time"].Value, XmlDateTimeSerializationMode.Local), Makros.FirstOrDefault(m => m.InternalName == item1.Attributes["Function"].Value));
                        TimeEvents.Add(timeevent);
                    }
                }

                // Key Functions */

                el = ExtensionMethods.GetXmlBranch(ProjectXML.DocumentElement["Project"], "Keys", false); // check for empty branch

                // KeyID is parsed as a 16-bit integer and then widened to int. The macro is looked
                // up by the element's text, and a name with no matching macro gives a key with a
                // null macro.
                foreach (XmlElement item1 in el) // items contain Key elements
                {
                    int kid = XmlConvert.ToInt16(item1.Attributes["KeyID"].Value);
                    string kname = item1.Attributes["KeyName"].Value;
                    string makroname = item1.InnerText;
                    Makro kmacro = Makros.FirstOrDefault(m => m.InternalName == makroname);

                    KeyFunctions kf1 = new KeyFunctions(kid, kmacro);
                    this.KeyFunctions.Add(kf1);
                }


                // Playlists */


                el = ExtensionMethods.GetXmlBranch(ProjectXML.DocumentElement["Project"], "Playlists", false); // check for empty branch
                foreach (XmlElement item1 in el) // items contain Key elements
                {
                    // Name and FullName come straight from the attributes. Either attribute
                    // missing raises a NullReferenceException, which is caught below.
                    Playlist pl_temp = new Playlist { Name = item1.Attributes["Name"].Value, FullName = item1.Attributes["FullName"].Value };

                    foreach (XmlElement item2 in item1) // items contain Key elements
                    {
                        // compatibility option for older versions
                        if (item2.HasAttribute("Fullname"))
                        {
                            pl_temp.AudioTracks.Add(new AudioFile()
                            {
                                Name = item2.InnerText,
                                FullName = item2.Attributes["Fullname"].Value
                            });
                        }
                        else
                        {
                            // Tracks without a Fullname attribute get the literal path
                            // "NotAvailable".
                            pl_temp.AudioTracks.Add(new AudioFile()
                            {
                                Name = item2.InnerText,
                                FullName = "NotAvailable"
                            });

                        }
                    }

                    Playlists.Add(pl_temp);

                }

                // Matches the temporary playlist's Name against the loaded playlists, so
                // CurrentPlaylist becomes an instance from Playlists, or null when no name
                // matches.
                Playlist current = (Playlists != null ? Playlists.FirstOrDefault(pl => pl.Name == CurrentPlaylist.Name) : new Playlist());

                CurrentPlaylist = current;

            }
            catch (System.IO.IOException e)
            {
                System.Diagnostics.Debug.WriteLine(e.Data);
                return false;
            }
            catch (System.Xml.XmlException e)
            {
                System.Diagnostics.Debug.WriteLine(e.Data);
                return false;
            }
            catch (ArgumentException e)
            {
                System.Diagnostics.Debug.WriteLine(e.Data);
                return false;
            }
            catch (FormatException e)
            {
                System.Diagnostics.Debug.WriteLine(e.Data);
                return false;
            }
            catch (NullReferenceException e)
            {
                System.Diagnostics.Debug.WriteLine(e.Data);
                return false;
            }

            // True means every section was read without a caught exception.
            return true;

        }


        /// <summary>
        /// Writes the device configuration as plain text, one slash-separated command per line,
        /// with lines starting "//" as section headers. Any existing file is deleted and the file
        /// is written again from scratch.
        /// </summary>
        public void Publish(string filename)
        {
            if (File.Exists(filename))
                File.Delete(filename);

            using (StreamWriter sw = File.CreateText(filename))
            {
                sw.WriteLine("// General");
                // Booleans are written in upper case here (TRUE/FALSE). OpenPlain reads them with
                // Boolean.TryParse, which ignores case.
                sw.WriteLine("SetContinue/" + ContinueFlag.ToString().ToUpper());
                sw.WriteLine("SetLoop/" + LoopFlag.ToString().ToUpper());
                sw.WriteLine("SetAutostart/" + AutoStart.ToString().ToUpper());
                sw.WriteLine("SetRandom/" + RandomFlag.ToString().ToUpper());
                sw.WriteLine("SetVolume/" + Volume.ToString());

                sw.WriteLine("// Scheduler");
                sw.WriteLine("// - Time Events");
                foreach (var te in TimeEvents)
                {
                    // Each event line's parameters come from the event type's ToString. OpenPlain
                    // expects the macro name first, then the time fields, as in
                    // SetTimeEvent/<macro>/HHmmss.
                    sw.WriteLine("SetTimeEvent/" + te.ToString());
                }

                sw.WriteLine("// - Datetime Events");
                foreach (var te in DateTimeEvents)
                {
                    sw.WriteLine("SetDateTimeEvent/" + te.ToString());
                }

                sw.WriteLine("// - Daytime Events");
                foreach (var te in DayTimeEvents)
                {
                    sw.WriteLine("SetDayTimeEvent/" + te.ToString());
                }

                sw.WriteLine("// Buttons and matrix keypad");
                foreach (var kf in this.KeyFunctions)
                {
                    // Keys are written as numeric ID and macro name, so every key needs a non-null
                    // MakroCmd.
                    sw.WriteLine("SetKeyFunction/" + kf.KeyID + "/" + kf.MakroCmd.InternalName);
                }
                sw.WriteLine("//");

                // Only the playlist Name plus a .m3u extension is written, not its FullName path.
                if (CurrentPlaylist != null)
                    sw.WriteLine("LoadPlaylist/" + CurrentPlaylist.Name + ".m3u");

                // The stream line is written only when stream auto-start is on, and its text comes
                // entirely from Makro.UrlToMp3v2.
                if (AutoStartStream)
                    sw.WriteLine(Makro.UrlToMp3v2(StreamFromUrl));
            }

        }

        /// <summary>
        /// Opens a published Project.cfg
        /// </summary>
        /// <returns>false if the file could not be read</returns>
        public bool OpenPlain(string filename)
        {
            // Clears events and keys but leaves Makros and Playlists as they are. Macros named in
            // the file are created as new Makro objects from the name alone and are not linked to
            // the entries in Makros.
            this.DateTimeEvents.Clear();
            this.DayTimeEvents.Clear();
            this.TimeEvents.Clear();
            this.KeyFunctions.Clear();
            // Stays null unless a LoadPlaylist line is read.
            CurrentPlaylist = null;

            try
            {
                string[] content = System.IO.File.ReadAllLines(filename);
                foreach (var item in content)
                {
                    // Each line passes through iSHelper.StripComments before being split on '/'.
                    // The first field is the command and the rest are its parameters.
                    string line = iSHelper.StripComments(item);
                    string[] parts = line.Split('/');

                    if (parts != null)
                    {
                        bool b;
                        DateTime d;
                        // Unknown commands fall to default and are ignored. An empty line splits
                        // into a single empty field and matches no case.
                        switch (parts[0])
                        {
                            case "SetContinue":
                                // A value that is not true or false, in any letter case, sets the
                                // flag to false rather than keeping its old value. For example,
                                // SetLoop/TRUE sets it to true, and SetLoop/yes sets it to false.
                                if (Boolean.TryParse(parts[1], out b))
                                {
                                    this.ContinueFlag = b;
                                }
                                else
                                {
                                    this.ContinueFlag = false;
                                }
                                break;
                            case "SetLoop":
                                if (Boolean.TryParse(parts[1], out b))
                                {
                                    this.LoopFlag = b;
                                }
                                else
                                {
                                    this.LoopFlag = false;
                                }
                                break;
                            case "SetAutostart":
                                if (Boolean.TryParse(parts[1], out b))
                                {
                                    this.AutoStart = b;
                                }
                                else
                                {
                                    this.AutoStart = false;
                                }
                                break;
                            case "SetRandom":
                                if (Boolean.TryParse(parts[1], out b))
                                {
                                    this.RandomFlag = b;
                                }
                                else
                                {
                                    this.RandomFlag = false;
                                }
                                break;
                            case "SetVolume":
                                // Volume is parsed as a 16-bit integer. Non-numeric text throws
                                // FormatException, which ends the whole read with false and keeps
                                // what was parsed so far.
                                this.Volume = short.Parse(parts[1]);
                                break;
                            case "SetDateTimeEvent":
                                if (parts.Length < 4) break;

                                // The date and time arrive as two fields and are joined before
                                // parsing. For example, KEY3/<yyyyMMdd>/<HHmmss> gives the macro
                                // name in parts[1] and a fourteen-digit string for the format.
                                // Text that doesn't match skips the line without an error.
                                if (DateTime.TryParseExact(parts[2] + parts[3], "yyyyMMddHHmmss", null, System.Globalization.DateTimeStyles.None, out d))
                                    DateTimeEvents.Add(new DateTimeEvent(d, new Makro(parts[1])));
                                break;
                            case "SetDayTimeEvent":
                                if (parts.Length < 4) break;

                                // Only a time is parsed, so d takes today's date. The day field
                                // must equal the first three letters of the English DayOfWeek name
                                // in upper case. For example, SetDayTimeEvent/KEY5/WED/083000 adds
                                // a Wednesday 08:30:00 event, while an unmatched abbreviation adds
                                // nothing.
                                if (DateTime.TryParseExact(parts[3], "HHmmss", null, System.Globalization.DateTimeStyles.None, out d))
                                    foreach (DayOfWeek day in Enum.GetValues(typeof(DayOfWeek)))
                                        if (day.ToString().Remove(3).ToUpper() == parts[2])
                                            DayTimeEvents.Add(new DayTimeEvent(day, d, new Makro(parts[1])));
                                break;
                            case "SetTimeEvent":
                                if (parts.Length < 3) break;

                                // SetTimeEvent/KEY7/122000 adds a 12:00:00 event that runs macro
                                // KEY7, with today's date in d.
                                if (DateTime.TryParseExact(parts[2], "HHmmss", null, System.Globalization.DateTimeStyles.None, out d))
                                    TimeEvents.Add(new TimeEvent(d, new Makro(parts[1])));
                                break;
                            case "SetKeyFunction":
                                if (parts.Length < 3) break;

                                // A non-numeric key ID throws FormatException, which aborts the
                                // read with false.
                                int id = short.Parse(parts[1]);
                                Makro mm = new Makro(parts[2]);
                                KeyFunctions.Add(new KeyFunctions(id, mm));
                                break;
                            case "LoadPlaylist":
                                // The playlist is built from the name as published, including its
                                // .m3u extension, and is not added to Playlists.
                                CurrentPlaylist = new Playlist(parts[1]);
                                break;
                            default:
                                break;
                        }
                    }
                }

            }
            catch (UnauthorizedAccessException e)
            {
                // Each read failure is written to the console and yields false. Events, keys and
                // flags parsed before the failure stay in place.
                Console.WriteLine(e.Message);
                return false;
            }
            catch (PathTooLongException e)
            {
                Console.WriteLine(e.Message);
                return false;
            }
            catch (IOException e)
            {
                Console.WriteLine(e.Message);
                return false;
            }
            catch (FormatException e)
            {
                Console.WriteLine(e.Message);
                return false;
            }
            return true;

        }

    }
}
