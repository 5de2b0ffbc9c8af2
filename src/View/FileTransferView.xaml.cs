/*
 * Connects the file transfer view's controls to the FileTransferViewModel held in its DataContext.
 * Drive selection changes and double clicks on either file list run view model commands, passing
 * the event or the clicked entry. The copy and playlist buttons send the selected entries of one
 * list through the default messenger, tagged with a notification that names the action. Every
 * handler reads the view model again through the DataContext cast, so the DataContext must already
 * be a FileTransferViewModel when a handler runs.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GalaSoft.MvvmLight.Messaging;
using iSMP3Configurator.Messaging;
using iSMP3Configurator.Model.FileTransfer;
using iSMP3Configurator.ViewModel;

namespace iSMP3Configurator.View
{
    /// <summary>
    /// Interaction logic for FileTransferView.xaml
    /// </summary>
    public partial class FileTransferView : UserControl
    {
        public FileTransferView()
        {
            InitializeComponent();
        }

        private FileTransferViewModel ViewModel
        {
            get { return (FileTransferViewModel)DataContext; }
        }

        private void LocalDrives_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ViewModel.DriveVolumeChangedCmd.Execute(e);
        }

        private void FilesLeft_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            ViewModel.FilesLeftDoubleClick.Execute(EntryOf(e));
        }

        private void FilesRight_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            ViewModel.FilesRightDoubleClick.Execute(EntryOf(e));
        }

        private void CopyRight_Click(object sender, RoutedEventArgs e)
        {
            // Copy right takes the left list's selection; the copy left and playlist buttons below
            // both take the right list's selection.
            SendFiles(FilesLeftList, Notifications.NotifyCopyRight);
        }

        private void CopyLeft_Click(object sender, RoutedEventArgs e)
        {
            SendFiles(FilesRightList, Notifications.NotifyCopyLeft);
        }

        private void AddToPlaylist_Click(object sender, RoutedEventArgs e)
        {
            SendFiles(FilesRightList, Notifications.NotifyCopy2Playlist);
        }

        /// <summary>
        /// The entry of the row that was clicked
        /// </summary>
        private static FileSystemEntry EntryOf(RoutedEventArgs e)
        {
            // OriginalSource is the element actually hit, such as a text block inside a row, whose
            // inherited DataContext is that row's item.
            FrameworkElement element = e.OriginalSource as FrameworkElement;
            // Returns null when the source is not a FrameworkElement or its DataContext is not a
            // FileSystemEntry; the command then receives null.
            return element != null ? element.DataContext as FileSystemEntry : null;
        }

        private static void SendFiles(ListView list, string notification)
        {
            // Cast throws if any selected item is not a FileSystemEntry; with nothing selected the
            // list is empty and the message is still sent.
            List<FileSystemEntry> files = list.SelectedItems.Cast<FileSystemEntry>().ToList();
            // The reply callback does nothing, so the sender ignores any answer from the
            // recipient.
            var message = new NotificationMessageAction<FileCopyMessage>(
                new FileCopyMessage(files, 0, files.Count),
                notification,
                (callbackMessage) => { });
            Messenger.Default.Send(message);
        }
    }
}
