using System;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using iSMP3Configurator.Model.FileTransfer;
using iSMP3Configurator.ViewModel;

namespace iSMP3Configurator.Helper
{
    /// <summary>
    /// Event data for copy handling. Only the progress constructor sets BytesRead and Length; args
    /// made for errors leave both at 0, so no progress ratio should be computed from them.
    /// ErrorMessage is never set by either constructor.
    /// </summary>
    public class FileHandlerEventArgs : EventArgs
    {
        /// <summary>
        /// Passed on copy action:  keeps track of the source filename, the key of the file to be copied and the destination filename
        /// </summary>
        public FileSystemEntry State { get; set; }
        /// <summary>
        /// how many bytes read of input file
        /// </summary>
        public long BytesRead { get; set; }
        /// <summary>
        /// total length of input file
        /// </summary>
        public long Length { get; set; }
        /// <summary>
        /// the copy failure error message
        /// </summary>
        public string ErrorMessage { get; set; }

        /// <summary>
        /// used for error-related events
        /// </summary>
        /// <param name="file"></param>
        public FileHandlerEventArgs(FileSystemEntry file) { State = file; }
        /// <summary>
        /// used for the CopyProgressChanged event
        /// </summary>
        /// <param name="file"></param>
        /// <param name="bytesread"></param>
        /// <param name="length"></param>
        public FileHandlerEventArgs(FileSystemEntry file, long bytesread, long length)
        { State = file; BytesRead = bytesread; Length = length; }


    }
}
