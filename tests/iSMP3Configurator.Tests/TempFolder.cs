using System;
using System.IO;
using Xunit;

// Messenger.Default is one static instance: the tests that use it do not run in parallel.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace iSMP3Configurator.Tests
{
    internal static class TempFolder
    {
        public static string Create()
        {
            string dir = Path.Combine(Path.GetTempPath(), "ismp3-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }
    }
}
