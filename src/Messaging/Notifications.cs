using System;
using System.Collections.Generic;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;

namespace iSMP3Configurator.Messaging
{
    /// <summary>
    /// class to hold custom notification messages
    /// </summary>
    public static class Notifications
    {
        /// <summary>
        /// notification to confirm if the application should really terminate
        /// </summary>
        public static readonly string ConfirmShutdown = Guid.NewGuid().ToString();

        /// <summary>
        /// notification that is closing the application
        /// </summary>
        public static readonly string NotifyShutdown = Guid.NewGuid().ToString();
        /// <summary>
        /// Each key is a new GUID string made once per process, so keys never clash with each other
        /// or with ordinary text. They change on every run, so never store them or hard-code their
        /// text; always compare against these fields.
        /// </summary>
        public static readonly string NotifyCopyLeft = Guid.NewGuid().ToString();
        // notification to trigger a event on copy action
        public static readonly string NotifyCopyRight = Guid.NewGuid().ToString();

        // notification to trigger a event on progress change with progress msg. as an argument
        public static readonly string NotifyProgressChanged = Guid.NewGuid().ToString();

        // notification when copy has completed
        public static readonly string NotifyProgressComplete = Guid.NewGuid().ToString();

        // notification when Library is created in form of playlist 
        public static readonly string NotifyCopy2Playlist = Guid.NewGuid().ToString();

        // notification to open a project file from templates
        public static readonly string NotifyOpenProject = Guid.NewGuid().ToString();

        // notification to open a project file from common dialog
        public static readonly string NotifyOpenPlain = Guid.NewGuid().ToString();

        // notification to save project to disk template
        public static readonly string NotifySaveProject = Guid.NewGuid().ToString();

        // notification to delete specified file from player
        public static readonly string NotifyDeleteFile = Guid.NewGuid().ToString();

        // notification to create project directory structure
        public static readonly string CreateProjectDirs = Guid.NewGuid().ToString();

        public static readonly string NotifyNewProject = Guid.NewGuid().ToString();

        public static readonly string AddPlayer = Guid.NewGuid().ToString();
        public static readonly string ConnectPlayer = Guid.NewGuid().ToString();
    }
}

namespace iSMP3Configurator.Messaging
{
    /// <summary>
    /// Carries the whole copy job plus a position in it. FileNo and FileCount are kept exactly as
    /// passed; nothing here checks them against each other or against FilesToCopy.Count.
    /// </summary>
    public class FileCopyMessage : EventArgs
    {
        public FileCopyMessage(List<Model.FileTransfer.FileSystemEntry> files, int fileno, int filecount)
        {
            // The list is kept by reference, not copied, so later changes by the sender show up
            // for receivers.
            FilesToCopy = files;
            FileNo = fileno;
            FileCount = filecount;
        }
        public List<Model.FileTransfer.FileSystemEntry> FilesToCopy { get; set; }   // files needed for the copy job list
        public int FileNo { get; set; }         // current file to transfer
        public int FileCount { get; set; }      // total files to transfer
    }
}
