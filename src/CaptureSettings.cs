/*
 * Pairs a display name with a capture format or a burn format value, so code can show the name
 * while keeping the matching format value.
 */
using System.Windows;

namespace Cyrofen.FensaVik.MediaImporter
{
    public class CaptureFormatClass
    {
        public CaptureFormatClass(string name, UnifiedDeviceIOLib._ECaptureFormat format)
        {
            this.Name = name;
            this.Format = format;
        }

        public string Name { get; set; }

        public UnifiedDeviceIOLib._ECaptureFormat Format { get; set; }
    }
    public class BurnFormatClass
    {
        /// <summary>
        /// The burn format is stored as given, and both properties stay settable after
        /// construction.
        /// </summary>
        public BurnFormatClass(string name, BurnFormat burnFormat)
        {
            this.Name = name;
            this.Format = burnFormat;
        }

        public string Name { get; set; }

        public BurnFormat Format { get; set; }
    }
}
