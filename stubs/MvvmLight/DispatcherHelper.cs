// Stand-in for MVVM Light (GalaSoft.MvvmLight), which no package registry here serves.
// Only the members that iSMP3 Configurator calls, written from its callers.
using System;
using System.Threading;

namespace GalaSoft.MvvmLight.Threading
{
    /// <summary>
    /// Runs actions on the UI thread, through the synchronization context captured at start.
    /// </summary>
    public static class DispatcherHelper
    {
        private static SynchronizationContext uiContext;

        /// <summary>
        /// Captures the UI thread's synchronization context; call once at start, on the UI thread.
        /// </summary>
        public static void Initialize()
        {
            uiContext = SynchronizationContext.Current;
        }

        /// <summary>
        /// Runs the action inline when on the UI thread or when not initialized, else posts it to the UI thread.
        /// </summary>
        public static void CheckBeginInvokeOnUI(Action action)
        {
            if (action == null)
                return;
            if (uiContext == null || SynchronizationContext.Current == uiContext)
                action();
            else
                uiContext.Post(state => action(), null);
        }
    }
}
