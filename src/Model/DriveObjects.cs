using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using GalaSoft.MvvmLight;

namespace iSMP3Configurator.DriveObjects
{
    /// <summary>
    /// Wrapper class for single Drive. Conversion of FreeSpace and TotalFreeSpace into GigaBytes ;-)
    /// </summary>
    public class Drive 
    {
        private double m_TotalSpace;
        private double m_FreeSpace;
        private string _volume;
        private string _vlabel;
        private string _dletter;
        /// <summary>
        /// 0x40000000 is 1,073,741,824 (2^30), so sizes are binary gigabytes: 500,107,862,016 bytes
        /// gives about 465.8.
        /// </summary>
        private long driveSpaceCoFactor = 0x40000000;

        public Drive() {

        }

        public string VolumeName { get { return _volume; } set { _volume = value; } }
        public string VolumeLabel { get { return _vlabel; } set { _vlabel = value; } }
        public string DriveLetter { get { return _dletter; } set { _dletter = value; } }

        public string DriveName
        {
            get { return VolumeName; }
        }

        public double TotalSpace
        {
            get
            {
                return this.m_TotalSpace;
            }
            set
            {
               // Convert from bytes to gigabytes in order to make more "usable"

                this.m_TotalSpace = value / this.driveSpaceCoFactor;
            }
        }

        public double FreeSpace
        {
            get
            {
                return this.m_FreeSpace;
            }
            set
            {
                // Convert from bytes to gigabytes in order to make more "usable"
                this.m_FreeSpace = value / this.driveSpaceCoFactor;

            }
        }

        /// <summary>
        /// Returns the amount of used disk space on a given drive. 
        /// Used space is the difference between total and free space.
        /// </summary>
        public double UsedSpace
        {
            // Same gigabyte units as both operands, because each was already divided on set.
            get { return TotalSpace - FreeSpace; }
        }

        /// <summary>
        /// Returns a formatted string like "67 GB free of 233 GB"
        /// </summary>
        public string SpaceIndicator 
        {
            // Uses the current culture, so the decimal separator may be a comma.
            get { return string.Format("{0:0.0} GB free of {1:0.0} GB", this.FreeSpace, this.TotalSpace); }
        }
    }

    /// <summary>
    /// Enumerable container for windows drives. Will yield all ready drives whose free space is greater than the minimum free size
    /// </summary>
    public class Drives : IEnumerable<Drive>
    {
        private long minFreeSize = 134217728;   //MiniFreeSize Mb in bytes (default is 128MB)


        public Drives(uint minFreeSizeMB)
        {
            // The product is computed in 64 bits, so any uint fits. For example, 128 gives
            // 134,217,728 bytes.
            this.minFreeSize = (long)minFreeSizeMB * 1024 * 1024;
        }


        /// <summary>
        /// Enumeration is lazy, so GetDrives runs again each time a foreach starts and each pass
        /// sees the current drives.
        /// </summary>
        public IEnumerator<Drive> GetEnumerator()
        {
            DriveInfo[] allDrives = DriveInfo.GetDrives();  // see http://msdn.microsoft.com/en-us/library/system.io.driveinfo.getdrives.aspx

            foreach (DriveInfo d in allDrives)
            {
                if (d.IsReady == true)                      // Drive.IsReady is used to avoid drive access exceptions for empty drive slots
                {
                    // The filter reads AvailableFreeSpace, but FreeSpace is filled from
                    // TotalFreeSpace, and the two can differ. A drive with exactly the minimum
                    // free is skipped.
                    if (d.AvailableFreeSpace > this.minFreeSize) // Get Only Drives with more than enough FreeSpace; the check must follow IsReady, or else the code may cause an access error for NOT-READY drives
                    {
                        Drive drive = new Drive();
                        drive.VolumeName = d.Name;
                        drive.VolumeLabel = d.VolumeLabel;
                        drive.DriveLetter = d.RootDirectory.Name;
                        drive.TotalSpace = d.TotalSize;
                        drive.FreeSpace = d.TotalFreeSpace;

                        yield return drive;               // return it as a constructed iterator sequence
                    }
                }
            }
            yield break;
        }
        IEnumerator IEnumerable.GetEnumerator()
        {
            // Lets call the generic version here
            return this.GetEnumerator();
        }
    }
}
