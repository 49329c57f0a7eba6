// Stand-in for the host's AuthoringCore library (the disc engine): the converters of the disc
// panel, the battery warning and the engine's strings, with only the members that src/ calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;
using Cyrofen.FensaVik.PluginCommon;

namespace Cyrofen.FensaVik.Create.AuthoringCore
{
    /// <summary>Seconds as h:mm:ss.</summary>
    public class RemainingTimeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return TimeSpan.FromSeconds(System.Convert.ToDouble(value)).ToString(@"h\:mm\:ss");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>A size in bytes as MB or GB text.</summary>
    public class DiscSizeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double mb = System.Convert.ToDouble(value) / (1024 * 1024);
            return mb >= 1024 ? (mb / 1024).ToString("0.0", culture) + " GB" : mb.ToString("0", culture) + " MB";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>A size in bytes as a number for the capacity bar.</summary>
    public class DiscSizeConverter2 : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return System.Convert.ToDouble(value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    public static class Helper
    {
        /// <summary>Warns before a burn on battery power; there is no battery here, so the burn goes on.</summary>
        public static bool ShowWarningMessageForBatteryMode(IAppService appService) { return true; }
    }

    /// <summary>The disc engine's own strings.</summary>
    public static class ResourceLoader
    {
        private static readonly Dictionary<string, string> _strings = new Dictionary<string, string>
        {
            { "DISC_SPACE_NOT_ENOUGH", "There is not enough space on the disc." },
            { "FRIENDLY_NAME_DVDVR", "DVD-VR" },
            { "BURN_DISC_COMPLETE", "The disc was burned." },
            { "BURN_FAIL", "The disc could not be burned." },
        };

        public static string LoadString(string id)
        {
            string text;
            return _strings.TryGetValue(id, out text) ? text : null;
        }
    }
}
