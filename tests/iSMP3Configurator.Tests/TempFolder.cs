using System;
using System.IO;
using iSMP3Configurator.ViewModel;
using Xunit;

// Messenger.Default is one static instance: the tests that use it do not run in parallel.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace iSMP3Configurator.Tests
{
    internal static class TempFolder
    {
        public static string Create()
        {
            // A fresh GUID folder per call keeps tests from sharing files.
            string dir = Path.Combine(Path.GetTempPath(), "ismp3-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>
        /// A new project in a temp folder, made through the new-project dialog's view model as the program does.
        /// </summary>
        public static MainViewModel NewProject(out string dir)
        {
            dir = Create();
            // Made before CreateProject runs; the returned instance is expected to hold the new
            // project.
            var main = new MainViewModel();
            var newProject = new NewProjectViewModel();
            newProject.ProjectLocation = dir;
            newProject.CreateDirectorys = true;
            newProject.CreateProject.Execute(null);
            return main;
        }
    }
}
