// Stand-in for the host's Core singleton helper (SingletonProvider), used by the device-arrival
// part of the plug-in.
namespace Cyrofen.FensaVik.Core
{
    /// <summary>One shared instance of T, created on first use.</summary>
    public static class SingletonProvider<T> where T : new()
    {
        private static readonly System.Lazy<T> _instance = new System.Lazy<T>(() => new T());

        public static T Instance { get { return _instance.Value; } }
    }
}
