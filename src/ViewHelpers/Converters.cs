/*
 * WPF value converters for bindings: byte counts to size text, a 0 to 100 level to a clamped
 * decibel value and back, and two boolean-to-Visibility mappings that are inverses of each other,
 * with a Collapse property choosing Collapsed or Hidden for the invisible state.
 */
using System;
using System.Windows.Data;
using System.Windows;


namespace iSMP3Configurator.Converters
{
    public class ByteToReadable : IValueConverter
    {
        private string[] HumanSize = new[] { "B", "KB", "MB", "GB", "TB", "PB", "EB", "ZB", "YB" };
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null value converts to 0 here, which then falls through to the empty-string
            // result.
            var l = System.Convert.ToInt64(value);
            if (l > 0) {
                // The magnitude is the integer part of the base-1024 logarithm, so it picks the
                // largest unit that keeps the number at least 1; for 1536 the ratio is about 1.06,
                // giving 1.
                int mag = (int)(Math.Log(l) / Math.Log(1024));
                string s;
                // Each case divides by 1024 to the magnitude and truncates, so 1536 becomes "1 KB"
                // and 1023 becomes "1023 bytes".
                switch (mag)
                {
                    case 0:
                        s = ((int)(l / Math.Pow(1024, 0))).ToString() + " bytes";
                        break;
                    case 1:
                        s = ((int)(l / Math.Pow(1024, 1))).ToString() + " KB";
                        break;
                    case 2:
                        s = ((int)(l / Math.Pow(1024, 2))).ToString() + " MB";
                        break;
                    case 3:
                        s = ((int)(l / Math.Pow(1024, 3))).ToString() + " GB";
                        break;
                    case 4:
                        s = ((int)(l / Math.Pow(1024, 4))).ToString() + " TB";
                        break;
                    case 5:
                        s = ((int)(l / Math.Pow(1024, 5))).ToString() + " PB";
                        break;
                    case 6:
                        s = ((int)(l / Math.Pow(1024, 6))).ToString() + " EB";
                        break;
                    case 7:
                        s = ((int)(l / Math.Pow(1024, 7))).ToString() + " ZB";
                        break;
                    // Reached for magnitudes of 8 or more.
                    default:
                        s = ((int)(l / Math.Pow(1024, 8))).ToString() + " REALLY HUGE!";
                        break;

                } return s;
            } return "";
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Converter to show positive levels in dB
    /// </summary>
    public class Level2dBConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is float)
            {
                // The value is treated as a percentage of full scale: 10 gives 20 times log10 of
                // 0.1, which is -20; the 1e-6 offset keeps the logarithm finite when the value is
                // 0.
                var level = (float)(20* Math.Log(((float)value / 100.0) + 1e-6, 10.0));
                // Clamps to the range -60 to 0, so 0 percent (about -120 dB before clamping) shows
                // as -60, and anything above 100 percent shows as 0.
                if (level < -60) level = -60;
                if (level > 0) level = 0;
                return level;
            }
            // A value that is not a boxed float, such as a double or an int, yields 0 rather than
            // a converted level.
            return 0f;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is float)
            {
                // Inverts the mapping: -20 dB gives 10 to the power -1 times 100, which is 10
                // percent; a clamped -60 comes back as 0.1, not the original value.
                return (float)(Math.Pow(10.0 ,((float)value / 20.0)) * 100.0);
            }
            return 0f;
        }
    }
    /// <summary>
    /// Parameterized converter for showing & hiding stuff in viewmodels
    /// parameter should either be an empty bool or true/false so that the element and space can be shown or collapsed
    /// Use <local:BoolToVisConverter x:Key="BoolVisCollapse" Collapse="True"/>
    /// </summary>
    [ValueConversion(typeof(bool), typeof(Visibility))]
    public class BoolToVisConverter : IValueConverter
    {
        // parameterized. defaults to hidden !

        private bool _Collapse;
        public BoolToVisConverter() { }
        public bool Collapse { get { return _Collapse; } set { _Collapse = value; } }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null value is hidden, keeping its layout space, whatever Collapse is set to.
            if (value == null) return Visibility.Hidden;

            // Any non-null value that is not a boxed bool throws an InvalidCastException here.
            bool docollapse = (bool)value;

            if (docollapse)
            {
                return Visibility.Visible;
            }
            // Collapse decides whether false frees the element's layout space or only hides it.
            if (Collapse) return Visibility.Collapsed;
            return Visibility.Hidden;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Visibility s = (Visibility)value;
            // Both Hidden and Collapsed map back to false.
            if (s == Visibility.Visible) return true; else return false;
        }
    }

    /// <summary>
    /// Parameterized inverse Boolean to Visibility Converter value can either be an empty bool
    /// Use <local:BoolToHideConverter x:Key="BoolVisCollapse" Collapse="True"/>
    /// </summary>
    [ValueConversion(typeof(bool), typeof(Visibility))]
    public class BoolToHideConverter : IValueConverter
    {
        // parameterized. defaults to hidden !
        private bool _Collapse;
        public bool Collapse { get { return _Collapse; } set { _Collapse = value; } }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Opposite of BoolToVisConverter: true hides the element and false shows it.
            bool docollapse = (bool)value;

            if (docollapse)
            {
                if (Collapse) return Visibility.Collapsed;
                return Visibility.Hidden;
            }
            return Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Visibility s = (Visibility)value;
            // Visible maps back to false and either invisible state maps back to true, mirroring
            // Convert.
            if (s == Visibility.Visible) return false; else return true;
        }
    }
}
