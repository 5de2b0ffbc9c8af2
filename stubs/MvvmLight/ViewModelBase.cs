// Stand-in for MVVM Light (GalaSoft.MvvmLight), which no package registry here serves.
// Only the members that iSMP3 Configurator calls, written from its callers.
using System;
using System.ComponentModel;
using System.Diagnostics;
using GalaSoft.MvvmLight.Messaging;

namespace GalaSoft.MvvmLight
{
    /// <summary>
    /// Base class of the view models: property change notification, design mode and cleanup.
    /// </summary>
    public abstract class ViewModelBase : INotifyPropertyChanged
    {
        // The XAML designers of Visual Studio and Blend host the views in these processes.
        private static readonly bool isInDesignMode = IsDesignerProcess(Process.GetCurrentProcess().ProcessName);

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// True only while a XAML designer shows the view; false when the program or the tests run.
        /// </summary>
        public bool IsInDesignMode
        {
            get { return isInDesignMode; }
        }

        protected virtual void RaisePropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Unregisters this view model from the messenger.
        /// </summary>
        public virtual void Cleanup()
        {
            Messenger.Default.Unregister(this);
        }

        private static bool IsDesignerProcess(string name)
        {
            return name.StartsWith("XDesProc", StringComparison.OrdinalIgnoreCase)
                || name.StartsWith("WpfSurface", StringComparison.OrdinalIgnoreCase)
                || name.StartsWith("Blend", StringComparison.OrdinalIgnoreCase);
        }
    }
}
