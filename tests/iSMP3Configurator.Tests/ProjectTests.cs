/*
 * Tests the project files end to end on temp folders: ConfigFiles saving and loading the XML
 * project, Publish writing the plain player files (Project.cfg, System.cfg, playlists, one .mkr
 * per makro), OpenPlain reading those back, plus makros, playlists and the shipped command
 * catalog. Commands enter a makro through MainViewModel: pick it with SelectedMakro, then run
 * AddCommand with a catalog entry whose first parameter is set. Foreign or bad files are expected
 * to give no project rather than throw.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using iSMP3Configurator.Helper;
using iSMP3Configurator.Model;
using iSMP3Configurator.ViewModel;
using Xunit;

namespace iSMP3Configurator.Tests
{
    /// <summary>
    /// In the Messenger collection so it does not run in parallel with other tests using the static
    /// messenger.
    /// </summary>
    [Collection("Messenger")]
    public class ProjectTests
    {
        /// <summary>
        /// Returns the catalog entry itself with its first parameter overwritten, so later uses of
        /// the same command see this value.
        /// </summary>
        private static Command Catalog(MainViewModel main, string name, string value)
        {
            Command cmd = main.AllMp3PlayerCommands.First(c => c.Name == name);
            cmd.Parameter[0].CmdValue = value;
            return cmd;
        }

        [Fact]
        public void SaveAndOpen_GivesTheSameProjectBack()
        {
            string dir;
            MainViewModel main = TempFolder.NewProject(out dir);
            Project p = main.Config.Projectcfg;
            p.ConfigAuthor = "Ann";
            p.Volume = 55;
            p.LoopFlag = true;
            p.StreamFromUrl = "http://127.0.0.1/Live";
            main.Config.Syscfg.IPAddress = "127.0.0.2";
            main.Config.Syscfg.TelnetInfo.Port = 2323;
            // KEY7 already holds one command, PlayTrack/3, which the added lines follow.
            main.SelectedMakro = main.AllMakros.First(m => m.InternalName == "KEY7");
            main.AddCommand.Execute(Catalog(main, "connect", "http://127.0.0.1/stream"));
            main.AddCommand.Execute(Catalog(main, "SetVolume", "40"));
            main.NewTimeEvent.Execute(null);
            main.NewDayTimeEvent.Execute(null);
            main.NewDateTimeEvent.Execute(null);
            // The key function points at a makro object; after loading it refers to the makro with
            // the same internal name.
            p.KeyFunctions[0].MakroCmd = main.AllMakros.First(m => m.InternalName == "KEY9");
            string file = Path.Combine(dir, "Project.xml");

            main.Config.Save(file);
            var opened = new ConfigFiles();
            opened.Load(file);

            Assert.True(opened.ProjectExist);
            Assert.True(opened.SystemExist);
            Project q = opened.Projectcfg;
            Assert.Equal("Ann", q.ConfigAuthor);
            Assert.Equal(55, q.Volume);
            Assert.True(q.LoopFlag);
            Assert.Equal("http://127.0.0.1/Live", q.StreamFromUrl);
            Assert.Equal("default", q.CurrentPlaylist.Name);
            Assert.Equal("127.0.0.2", opened.Syscfg.IPAddress);
            Assert.Equal(2323, opened.Syscfg.TelnetInfo.Port);
            // String parameters are saved in quotes and integers bare.
            Assert.Equal(new[] { "PlayTrack/3", "connect/\"http://127.0.0.1/stream\"", "SetVolume/40" },
                q.Makros.First(m => m.InternalName == "KEY7").Commands.Select(c => c.Text));
            Assert.Equal("KEY9", q.KeyFunctions[0].MakroCmd.InternalName);
            Assert.Equal(p.TimeEvents.Select(e => e.ToString()), q.TimeEvents.Select(e => e.ToString()));
            Assert.Equal(p.DayTimeEvents.Select(e => e.ToString()), q.DayTimeEvents.Select(e => e.ToString()));
            Assert.Equal(p.DateTimeEvents.Select(e => e.ToString()), q.DateTimeEvents.Select(e => e.ToString()));
            // A new project already has one time event, so NewTimeEvent makes two.
            Assert.Equal(2, q.TimeEvents.Count);
            main.Cleanup();
        }

        [Fact]
        public void Open_FileThatIsNoProject_GivesNoProject()
        {
            string file = Path.Combine(TempFolder.Create(), "other.xml");
            File.WriteAllText(file, "<other />");

            var config = new ConfigFiles();
            config.Load(file);

            // An XML file of another kind loads without exception but gives neither part.
            Assert.False(config.ProjectExist);
            Assert.False(config.SystemExist);
        }

        [Fact]
        public void Publish_WritesThePlayerFiles()
        {
            string dir;
            MainViewModel main = TempFolder.NewProject(out dir);
            main.SelectedMakro = main.AllMakros.First(m => m.InternalName == "KEY2");
            main.AddCommand.Execute(Catalog(main, "connect", "http://127.0.0.1/radio/live.mp3"));
            main.AddCommand.Execute(Catalog(main, "SetLoop", "true"));
            main.Config.Syscfg.IPAddress = "127.0.0.3";
            DateTime at = main.Config.Projectcfg.TimeEvents[0].EvtTime;

            main.Config.Publish();

            string[] project = File.ReadAllLines(Path.Combine(dir, "Project.cfg"));
            // Defaults of a new project: volume 80, SetContinue TRUE, key 1 bound to KEY1 and the
            // default playlist loaded.
            Assert.Contains("SetVolume/80", project);
            Assert.Contains("SetContinue/TRUE", project);
            // The first time event is written as KEY5 followed by its time of day in 24-hour
            // HHmmss, so 07:05:09 gives 070509.
            Assert.Contains("SetTimeEvent/KEY5/" + at.ToString("HHmmss"), project);
            Assert.Contains("SetKeyFunction/1/KEY1", project);
            Assert.Contains("LoadPlaylist/default.m3u", project);
            Assert.Contains("SetIP/127.0.0.3", File.ReadAllLines(Path.Combine(dir, "System.cfg")));
            Assert.Contains("StartTelnet", File.ReadAllLines(Path.Combine(dir, "System.cfg")));
            Assert.True(File.Exists(Path.Combine(dir, "Playlists", "default.m3u")));
            // In a makro file a connect line becomes a radio line carrying the URL's host and
            // path, and true becomes TRUE; PlayTrack/2 was in KEY2 before.
            Assert.Equal(new[] { "PlayTrack/2", "radio IP=127.0.0.1 URL=/radio/live.mp3 HOST=127.0.0.1", "SetLoop/TRUE" },
                File.ReadAllLines(Path.Combine(dir, "Makros", "KEY2.mkr")));
            // One makro file per makro, 20 in all.
            Assert.Equal(20, Directory.GetFiles(Path.Combine(dir, "Makros"), "*.mkr").Length);
            main.Cleanup();
        }

        [Fact]
        public void Publish_ThenOpenPlain_GivesTheSettingsBack()
        {
            string dir;
            MainViewModel main = TempFolder.NewProject(out dir);
            Project p = main.Config.Projectcfg;
            p.AutoStart = true;
            // The date event is set to the second, and must come back to the second from
            // Project.cfg.
            p.DateTimeEvents[0].EvtDate = new DateTime(2027, 3, 4, 5, 6, 7);
            // The day event's weekday is computed from the current date; the check compares the
            // events' text before and after.
            p.DayTimeEvents[0].EvtDay = DateTime.Now.AddDays(1).DayOfWeek;
            main.Config.Syscfg.FTPInfo.AutoStart = false;
            main.Config.Syscfg.TelnetInfo.Port = 40000;
            main.Config.Publish();

            var q = new Project();
            var sys = new SystemSettings();
            Assert.True(q.OpenPlain(Path.Combine(dir, "Project.cfg")));
            Assert.True(sys.OpenPlain(Path.Combine(dir, "System.cfg")));

            Assert.True(q.AutoStart);
            Assert.Equal(new DateTime(2027, 3, 4, 5, 6, 7), Assert.Single(q.DateTimeEvents).EvtDate);
            Assert.Equal(p.DayTimeEvents.Select(e => e.ToString()), q.DayTimeEvents.Select(e => e.ToString()));
            Assert.Equal("default", q.CurrentPlaylist.Name);
            Assert.False(sys.FTPInfo.AutoStart);
            Assert.Equal(40000, sys.TelnetInfo.Port);
            // OpenPlain gives false for a missing file instead of throwing.
            Assert.False(q.OpenPlain(Path.Combine(dir, "missing.cfg")));
            Assert.False(sys.OpenPlain(Path.Combine(dir, "missing.cfg")));
            main.Cleanup();
        }

        [Fact]
        public void Open_BadValues_GivesNoProject()
        {
            string file = Path.Combine(TempFolder.Create(), "bad.xml");
            // Port x is no integer and SetLoop maybe no bool; the load then gives neither part.
            File.WriteAllText(file, "<iSMP3><SystemSettings><Telnet><Port>x</Port></Telnet></SystemSettings><Project><Settings><SetLoop>maybe</SetLoop></Settings></Project></iSMP3>");

            var config = new ConfigFiles();
            config.Load(file);

            Assert.False(config.ProjectExist);
            Assert.False(config.SystemExist);
        }

        [Fact]
        public void Save_ToMissingFolder_ReportsFailure()
        {
            string dir;
            MainViewModel main = TempFolder.NewProject(out dir);

            // Saving into a folder that does not exist reports false; the same project then saves
            // to the project folder.
            Assert.False(main.Config.Save(Path.Combine(dir, "missing", "Project.xml")));
            Assert.True(main.Config.Save(Path.Combine(dir, "Project.xml")));
            main.Cleanup();
        }

        [Fact]
        public void Makros_SavedUnderABasePath_LoadAndListFromIt()
        {
            string dir;
            MainViewModel main = TempFolder.NewProject(out dir);
            // Publish writes the makro files under dir, so GetAllMakros finds 20 there.
            main.Config.Publish();
            var saved = new Makro("KEY6", new ObservableCollection<UniqueListItemObject>
                { new UniqueListItemObject("SetVolume/40"), new UniqueListItemObject("connect/\"http://no-such-host.invalid/live.mp3\"") });
            saved.Save(dir);

            var loaded = new Makro("KEY6");
            loaded.Load(dir);
            var all = Makro.GetAllMakros(dir).ToList();

            // The quoted connect parameter comes back as connect, a space and the bare URL.
            Assert.Equal(new[] { "SetVolume/40", "connect http://no-such-host.invalid/live.mp3" }, loaded.Commands.Select(c => c.Text));
            Assert.Equal(20, all.Count);
            // KEY6 shows as KEY2: visible and internal names differ.
            Assert.Contains(all, m => m.InternalName == "KEY6" && m.VisibleName == "KEY2");
        }

        [Fact]
        public void Playlist_NamedWithoutExtension_ReadsTheM3uFile()
        {
            string dir = TempFolder.Create();
            // The first line is a header, not a track.
            File.WriteAllLines(Path.Combine(dir, "rock.m3u"), new[] { "//PlaylistFile iSMP3", "a.mp3", "b.mp3" });

            // Name given without .m3u: the file read is rock.m3u and the name stays rock.
            var list = new Playlist(Path.Combine(dir, "rock"));

            Assert.Equal("rock", list.Name);
            Assert.Equal(new[] { "a.mp3", "b.mp3" }, list.AudioTracks.Select(t => t.FileName));
        }

        [Fact]
        public void AllCommands_ReadsTheShippedCatalog()
        {
            var all = Command.AllCommands().ToList();

            Command volume = all.First(c => c.Name == "SetVolume");
            Assert.Equal(iSVarTyp.INTEGER, volume.Parameter[0].CmdType);
            Assert.Equal("80", volume.Parameter[0].CmdValue);
            Assert.Equal(100, volume.Parameter[0].Maximum);
            // ToString shows the parameter type in brackets; a command without parameter is its
            // name alone.
            Assert.Equal("SetVolume/[INTEGER]", volume.ToString());
            Assert.Equal("Play", all.First(c => c.Name == "Play").ToString());
            Assert.Equal(iSVarTyp.BOOL, all.First(c => c.Name == "SetRandom").Parameter[0].CmdType);
            // Help texts are looked up by language code.
            Assert.False(string.IsNullOrEmpty(volume.Help["en"]));
        }

        [Fact]
        public void DeleteEventAndRemoveCommand_TakeThemOut()
        {
            string dir;
            MainViewModel main = TempFolder.NewProject(out dir);
            Project p = main.Config.Projectcfg;
            main.SelectedMakro = main.AllMakros[0];
            // The first makro starts with exactly one command, so removing it empties the list.
            UniqueListItemObject line = main.SelectedMakro.Commands[0];

            // Each delete command takes the item to remove as its parameter.
            main.DeleteTimeEvent.Execute(p.TimeEvents[0]);
            main.DeleteDayTimeEvent.Execute(p.DayTimeEvents[0]);
            main.DeleteDateTimeEvent.Execute(p.DateTimeEvents[0]);
            main.RemoveCommand.Execute(line);

            Assert.Empty(p.TimeEvents);
            Assert.Empty(p.DayTimeEvents);
            Assert.Empty(p.DateTimeEvents);
            Assert.Empty(main.SelectedMakro.Commands);
            main.Cleanup();
        }
    }
}
