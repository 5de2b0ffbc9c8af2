/*
 * Tests the file side of the configurator on real temp folders: FileManager copying, deleting and
 * listing, FileSystemEntry renaming, the copy progress text, and playlist updates that reach
 * MainViewModel through Messenger.Default. Copies finish off the calling thread, so those tests
 * wait on events with a timeout before asserting.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using GalaSoft.MvvmLight.Messaging;
using iSMP3Configurator.Model;
using iSMP3Configurator.Model.FileTransfer;
using iSMP3Configurator.ViewModel;
using Xunit;

namespace iSMP3Configurator.Tests
{
    /// <summary>
    /// Shares the Messenger collection with the other test classes so xUnit does not run them in
    /// parallel; all of them register on the one static Messenger.Default, where a parallel test's
    /// view models would also get these messages.
    /// </summary>
    [Collection("Messenger")]
    public class FileTransferTests
    {
        /// <summary>
        /// Name is the last path segment, so a full path ending in a.mp3 gives the name a.mp3.
        /// </summary>
        private static FileSystemEntry Entry(string path)
        {
            return new FileSystemEntry { Name = Path.GetFileName(path), FullName = path };
        }

        [Fact]
        public void CopyFiles_CopiesEachFileAndReportsIt()
        {
            string source = TempFolder.Create();
            string dest = TempFolder.Create();
            File.WriteAllBytes(Path.Combine(source, "a.mp3"), new byte[] { 1, 2, 3 });
            File.WriteAllBytes(Path.Combine(source, "b.mp3"), new byte[3000]);
            var manager = new FileManager { RootDir = dest };
            var started = new List<string>();
            var progress = new List<string>();
            // Counts down once per completed file; with two files queued, Wait returns true only
            // after both copies have finished.
            var completed = new CountdownEvent(2);
            manager.OnCopyStarted += (s, e) => started.Add(e.State.Name);
            manager.OnProgressChanged += (object s, Helper.FileHandlerEventArgs e, ref bool cancel) => progress.Add(e.State.Name);
            manager.OnCopyComplete += (s, e) => completed.Signal();

            manager.CopyFiles(new List<FileSystemEntry> { Entry(Path.Combine(source, "a.mp3")), Entry(Path.Combine(source, "b.mp3")) });

            // Wait gives false after ten seconds, failing the test instead of hanging it.
            Assert.True(completed.Wait(10000));
            Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(Path.Combine(dest, "a.mp3")));
            Assert.Equal(3000, new FileInfo(Path.Combine(dest, "b.mp3")).Length);
            Assert.Equal(new[] { "a.mp3", "b.mp3" }, started);
            Assert.Equal(new[] { "a.mp3", "b.mp3" }, progress);
        }

        [Fact]
        public void CopyFiles_FailedFiles_AreReportedAndNotCompleted()
        {
            string source = TempFolder.Create();
            string dest = TempFolder.Create();
            File.WriteAllText(Path.Combine(source, "a.mp3"), "a");
            File.WriteAllText(Path.Combine(source, "b.mp3"), "b");
            // A folder named a.mp3 sits where the copy of a.mp3 must go, so that file fails while
            // b.mp3 goes through.
            Directory.CreateDirectory(Path.Combine(dest, "a.mp3"));
            var manager = new FileManager { RootDir = dest };
            var failed = new List<string>();
            var completed = new List<string>();
            var done = new ManualResetEventSlim();
            // Each failure is kept as name, colon, message, which is what the Contains and
            // StartsWith checks read.
            manager.OnCopyFailed += (s, e) => failed.Add(e.State.Name + ": " + e.ErrorMessage);
            manager.OnCopyComplete += (s, e) => { completed.Add(e.State.Name); done.Set(); };

            manager.CopyFiles(new List<FileSystemEntry>
                { Entry(Path.Combine(source, "gone.mp3")), Entry(Path.Combine(source, "a.mp3")), Entry(Path.Combine(source, "b.mp3")) });

            // b.mp3 is last in the list and the only file that completes, so when done is set both
            // earlier failures are expected to be in failed already.
            Assert.True(done.Wait(10000));
            Assert.Equal(new[] { "b.mp3" }, completed);
            Assert.Equal(2, failed.Count);
            Assert.Contains("gone.mp3", failed[0]);
            Assert.StartsWith("a.mp3", failed[1]);
        }

        [Fact]
        public void RenameFile_RenamesAFolderAndKeepsARootFileInTheRoot()
        {
            string dir = TempFolder.Create();
            Directory.CreateDirectory(Path.Combine(dir, "old"));
            // The current folder is process-wide; it is saved here and restored in finally so
            // later tests see the original one even if the rename throws.
            string cwd = Directory.GetCurrentDirectory();
            var folder = new FileSystemEntry { Name = "old", FullName = "old", Typ = FileSystemEntry.FileSystemEntryType.Dir };
            try
            {
                // the entry's paths are Windows paths: a bare name stays relative to the current folder here
                Directory.SetCurrentDirectory(dir);
                folder.RenameFile("new");
            }
            finally
            {
                Directory.SetCurrentDirectory(cwd);
            }

            Assert.True(Directory.Exists(Path.Combine(dir, "new")));
            // A file in a drive root keeps the root, with its trailing separator, as its parent.
            Assert.Equal("C:\\", folder.GetParentDir("C:\\song.mp3"));
        }

        [Fact]
        public void CopyProgress_ShowsThePercentDone()
        {
            var progress = new ProgressDialogViewModel { ProgressMax = 4 };

            // One of four steps done: 1 / 4 gives 25 percent.
            progress.IncrementProgressCounter(1);

            Assert.Equal("Copy 25% complete", progress.ProgressMessage);
        }

        [Fact]
        public void FileSystemEntrys_ListsParentThenFoldersThenFiles()
        {
            string dir = TempFolder.Create();
            Directory.CreateDirectory(Path.Combine(dir, "sub"));
            File.WriteAllBytes(Path.Combine(dir, "song.mp3"), new byte[42]);

            var entries = new FileManager { RootDir = dir }.FileSystemEntrys;

            Assert.Equal(new[] { "..", "sub", "song.mp3" }, entries.Select(e => e.Name));
            Assert.Equal(FileSystemEntry.FileSystemEntryType.Dir, entries[1].Typ);
            Assert.Equal(42, entries[2].Length);
            Assert.Empty(new FileManager().FileSystemEntrys);
        }

        [Fact]
        public void DeleteFile_RemovesTheFile()
        {
            string file = Path.Combine(TempFolder.Create(), "old.mp3");
            File.WriteAllText(file, "x");
            var manager = new FileManager();
            object deleted = null;
            // The deleted path arrives as the event sender.
            manager.OnDeleteComplete += (s, e) => deleted = s;

            manager.DeleteFile(Entry(file));

            Assert.False(File.Exists(file));
            Assert.Equal(file, deleted);
        }

        [Fact]
        public void PlaylistUpdate_ReachesTheProjectAndIsPublished()
        {
            string dir;
            MainViewModel main = TempFolder.NewProject(out dir);
            var list = new Playlist("Playlist_1.m3u");
            list.AudioTracks.Add(new AudioFile { Name = "song.mp3", FullName = Path.Combine(dir, "Audio", "song.mp3") });
            var playlists = new ObservableCollection<Playlist> { list };

            // The second type argument limits delivery to recipients that are MainViewModel
            // instances registered for this collection type.
            Messenger.Default.Send<ObservableCollection<Playlist>, MainViewModel>(playlists);
            main.Config.Publish();

            // The project holds the sent collection itself, not a copy.
            Assert.Same(playlists, main.Config.Projectcfg.Playlists);
            string[] lines = File.ReadAllLines(Path.Combine(dir, "Playlists", "Playlist_1.m3u"));
            Assert.Contains(lines, l => l.EndsWith("song.mp3"));
            // Unregisters main from the static messenger so messages sent by later tests do not
            // reach it.
            main.Cleanup();
        }

        [Fact]
        public void PlaylistUpdate_BeforeAnyProject_IsSkipped()
        {
            var main = new MainViewModel();

            Messenger.Default.Send<ObservableCollection<Playlist>, MainViewModel>(
                new ObservableCollection<Playlist> { new Playlist("Playlist_1.m3u") });

            // With no project loaded the update is dropped; it neither creates a project nor
            // throws.
            Assert.Null(main.Config.Projectcfg);
            main.Cleanup();
        }
    }
}
