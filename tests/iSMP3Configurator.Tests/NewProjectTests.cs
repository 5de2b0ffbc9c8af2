/*
 * Tests NewProjectViewModel.CreateProject against a separate MainViewModel: the new project
 * reaches main only through Messenger.Default, so both are created first and both are cleaned up
 * afterwards. A plain object registered for NotificationMessage records whether ConfirmShutdown
 * was sent.
 */
using System.IO;
using GalaSoft.MvvmLight.Messaging;
using iSMP3Configurator.Messaging;
using iSMP3Configurator.ViewModel;
using Xunit;

namespace iSMP3Configurator.Tests
{
    [Collection("Messenger")]
    public class NewProjectTests
    {
        [Fact]
        public void CreateProject_MakesFoldersAndDefaultProject()
        {
            string dir = TempFolder.Create();
            var main = new MainViewModel();
            var newProject = new NewProjectViewModel();
            bool closed = false;
            var listener = new object();
            // Registered for exactly NotificationMessage, so derived message types do not reach
            // this listener; |= keeps closed true once the notification has been seen.
            Messenger.Default.Register<NotificationMessage>(listener, nm => closed |= nm.Notification == Notifications.ConfirmShutdown);

            newProject.ProjectLocation = dir;
            newProject.CreateDirectorys = true;
            newProject.CreateProject.Execute(null);

            Assert.True(Directory.Exists(Path.Combine(dir, "Audio")));
            Assert.True(Directory.Exists(Path.Combine(dir, "Playlists")));
            Assert.True(Directory.Exists(Path.Combine(dir, "Makros")));
            Assert.True(main.Config.ProjectExist);
            // A new project starts with 20 makros, and main takes the project folder as its
            // current path.
            Assert.Equal(20, main.AllMakros.Count);
            Assert.Equal(dir, main.CurrentPath);
            Assert.True(closed);
            main.Cleanup();
            newProject.Cleanup();
            // The listener is not a view model, so it has to be taken off the static messenger by
            // hand.
            Messenger.Default.Unregister(listener);
        }

        [Fact]
        public void CreateProject_FoldersUnchecked_MakesProjectOnly()
        {
            string dir = TempFolder.Create();
            var main = new MainViewModel();
            var newProject = new NewProjectViewModel();
            bool closed = false;
            var listener = new object();
            Messenger.Default.Register<NotificationMessage>(listener, nm => closed |= nm.Notification == Notifications.ConfirmShutdown);

            newProject.ProjectLocation = dir;
            newProject.CreateProject.Execute(null);

            // With CreateDirectorys left at its default no Audio, Playlists or Makros folder is
            // made.
            Assert.Empty(Directory.GetDirectories(dir));
            Assert.True(main.Config.ProjectExist);
            Assert.True(closed);
            main.Cleanup();
            newProject.Cleanup();
            Messenger.Default.Unregister(listener);
        }

        [Fact]
        public void CreateProject_WithoutLocation_CreatesNothing()
        {
            var main = new MainViewModel();
            var newProject = new NewProjectViewModel();

            newProject.ProjectLocation = "";
            newProject.CreateProject.Execute(null);

            // An empty location stops the creation: main keeps no project and an empty current
            // path.
            Assert.False(main.Config.ProjectExist);
            Assert.Equal("", main.CurrentPath);
            main.Cleanup();
            newProject.Cleanup();
        }
    }
}
