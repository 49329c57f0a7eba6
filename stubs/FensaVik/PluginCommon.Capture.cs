// Stand-in for the host's PluginCommon library: the player contract with its status events, and
// the media library's catalog notice, with only the members that src/ calls.
namespace Cyrofen.FensaVik.PluginCommon
{
    public enum PlaybackStatus
    {
        ePlayback_Inited = 0,
        ePlayback_Stopped,
        PlaybackEnd = ePlayback_Stopped,
    }

    public enum PlayEndAction
    {
        PlayPause = 0,
        Pause = PlayPause,
    }

    public class PlaybackEventArgs : System.EventArgs
    {
    }

    /// <summary>A status change of the player with its position (Param01).</summary>
    public class PlaybackStatusChangeNotifyArgs : PlaybackEventArgs
    {
        public PlaybackStatus Status { get; set; }
        public uint Param01 { get; set; }
    }

    public delegate void PlaybackEventHandler(object sender, PlaybackEventArgs e);

    /// <summary>A player: position and duration in frames.</summary>
    public interface IPlayback
    {
        event PlaybackEventHandler PlaybackStatusChangeNotify;
        bool IsPlaying { get; }
        uint Duration { get; }
        uint Position { get; set; }
        void PlayBegin(uint position, int end);
        void PlayEnd(PlayEndAction action);
    }

    public enum MediaCatalogEventType
    {
    }

    public delegate void MediaCatalog(MediaCatalogEventType eType, string bstrFileUri, int lMediaEventId, int lMediaId, int lCurrentNum, int lTotalNum);

    public partial interface IMediaLibrary
    {
        /// <summary>A media item of the catalog was added or changed (its thumbnail, for one).</summary>
        event MediaCatalog MediaCatalogChanged;
    }

    public partial class HostMediaLibrary
    {
        public event MediaCatalog MediaCatalogChanged;
    }
}
