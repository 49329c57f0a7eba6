/*
 * Pairs a name with an integer quality, both set by the constructor and writable afterwards.
 */
namespace Cyrofen.FensaVik.MediaImporter
{
    public class QualityClass
    {
        public QualityClass(string name, int quality)
        {
            this.Name = name;
            this.Quality = quality;
        }

        public string Name { get; set; }

        public int Quality { get; set; }
    }
}
