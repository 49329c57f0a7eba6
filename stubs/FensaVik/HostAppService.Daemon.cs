// Stand-in for the host program's behaviour service (IAppBehavior), which a daemon plug-in uses to
// launch a plug-in in the host's workspace. The host is in a plug-in from its launch until it
// closes or aborts.
namespace Cyrofen.FensaVik.PluginCommon
{
    public partial class HostAppService : IAppBehavior
    {
        private IMediaPlugin _launched;

        public bool IsInPlugin { get { return _launched != null; } }

        public void LaunchPlugin(IMediaPlugin plugin)
        {
            _launched = plugin;
            ExternalPluginCallback ended = p => _launched = null;
            ExecuteExternalPlugin(plugin, ExecutePurpose.General, null, ended, ended);
        }
    }
}
