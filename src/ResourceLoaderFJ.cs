using System.Resources;

namespace Cyrofen.FensaVik.MediaImporter
{
    /// <summary>
    /// Reads the strings of the OEM (customized) version from their own table, StringsFJ, in this
    /// assembly. Returns null when the ID is absent.
    /// </summary>
    public class ResourceLoaderFJ
    {
        static private ResourceManager _rm = new ResourceManager("Cyrofen.FensaVik.MediaImporter.Resources.StringsFJ", typeof(ResourceLoaderFJ).Assembly);

        public static string LoadString(string ID)
        {
            return _rm.GetString(ID);
        }
    }
}
