/*
 * Holds the state of a copy-progress dialog: a running counter, its maximum and a line of text
 * bound by the view. Callers set ProgressMax, then call IncrementProgressCounter as work
 * completes. Each call adds to Progress and rewrites ProgressMessage as a whole-number percentage
 * of ProgressMax. Each property setter raises change notification only when the value actually
 * changes.
 */
using GalaSoft.MvvmLight;
using System;

namespace iSMP3Configurator.ViewModel
{
    /// <summary>
    /// This class contains properties that the view can data bind to.
    /// <para>
    /// Use the <strong>mvvminpc</strong> snippet to add bindable properties to this ViewModel.
    /// </para>
    /// </summary>
    public class ProgressDialogViewModel : ViewModelBase
    {
        #region Members

        /// <summary>
        /// The <see cref="Progress" /> property's name.
        /// </summary>
        public const string ProgressPropertyName = "Progress";

        /// <summary>
        /// The <see cref="ProgressMessage" /> property's name.
        /// </summary>
        public const string ProgressMessagePropertyName = "ProgressMessage";

        /// <summary>
        /// The <see cref="ProgressMax" /> property's name.
        /// </summary>
        public const string ProgressMaxPropertyName = "ProgressMax";


        MainViewModel Parent;
        string ProgressMessageTemplate = "Copy {0}% complete";
        string CancellationMessage;

        private int progressMax = 0;
        /// <summary>
        /// Shown until the first IncrementProgressCounter call replaces it with a percentage text.
        /// </summary>
        private string progressMessage = "Operation cancelled";
        private int progress = 0;

        public int ProgressMax
        {
            get
            {
                return progressMax;
            }

            set
            {
                if (progressMax == value)
                {
                    return;
                }

                progressMax = value;
                RaisePropertyChanged(ProgressMaxPropertyName);
            }
        }

        public string ProgressMessage
        {
            get
            {
                return progressMessage;
            }

            set
            {
                if (progressMessage == value)
                {
                    return;
                }

                progressMessage = value;
                RaisePropertyChanged(ProgressMessagePropertyName);
            }
        }

        public int Progress
        {
            get
            {
                return progress;
            }

            set
            {
                if (progress == value)
                {
                    return;
                }

                progress = value;
                RaisePropertyChanged(ProgressPropertyName);
            }
        }
        #endregion Members

        public ProgressDialogViewModel():base()
        {
            
        }

        private void Initialize(MainViewModel mainViewModel)
        {
            Parent = mainViewModel;
            ProgressMessageTemplate = "Copy {0}% complete";
        }

        internal void IncrementProgressCounter(int incrementClicks)
        {
            // Goes through the setter, so an increment of zero raises no Progress notification.
            Progress += incrementClicks;
            var currentProgress = Convert.ToSingle(Progress);
            var progressMaximum = Convert.ToSingle(ProgressMax);
            // Example: Progress 30 plus 20 gives 50; with ProgressMax 200 that is 50 / 200 * 100 =
            // 25, giving "Copy 25% complete". Nothing caps the result, so a Progress past
            // ProgressMax gives values above 100.
            var percentageDone = (currentProgress / progressMaximum) * 100;
            // Only 0/0 yields NaN, which is shown as 0%. Convert.ToInt32 rounds to the nearest
            // whole number with ties to even, so 12.5 becomes 12.
            int percentageDoneInt = Single.IsNaN(percentageDone) ? 0 : Convert.ToInt32(percentageDone);
            ProgressMessage = String.Format(ProgressMessageTemplate, percentageDoneInt);
        }
    }
}
