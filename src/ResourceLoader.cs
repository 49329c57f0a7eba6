/*
 * Looks up localized strings and objects by key from one resource table in this assembly. The
 * static constructor creates the shared ResourceManager before first use. ResourceManager returns
 * null for a missing key.
 */
using System;
using System.Reflection;
using System.Resources;
using System.Text;

namespace Cyrofen.FensaVik.MediaImporter
{
    public class ResourceLoader
    {
        static private ResourceManager _rm;
        static private Type _baseType;

        static ResourceLoader()
        {
            _baseType = typeof(ResourceLoader);
            // The base name must match the embedded resource's full name; the culture used follows
            // the current UI culture.
            _rm = new ResourceManager("Cyrofen.FensaVik.MediaImporter.Resources.Strings", _baseType.Assembly);
        }


        public static string LoadString(string ID)
        {
            return _rm.GetString(ID);
        }

        public static object LoadObject(string ID)
        {
            return _rm.GetObject(ID);
        }
    }
}
