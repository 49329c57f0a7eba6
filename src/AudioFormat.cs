/*
 * Wraps one audio format name that callers can read and change.
 */
using System;

namespace Cyrofen.FensaVik.MediaImporter
{
    public class AudioFormat
    {
        public string Name { get; set; }

        public AudioFormat(String name)
        {
            Name = name;
        }
    }
}
