// Stand-in for the host's PluginCommon library: what the DV importer reaches besides the service
// interfaces: the plug-in's app service by name, and the licence-feature lookup helper.
namespace Cyrofen.FensaVik.PluginCommon
{
    public abstract partial class MediaPluginBase
    {
        /// <summary>The service the host gave this plug-in at Initialize.</summary>
        protected IAppService AppService
        {
            get { return _appService; }
        }
    }

    public static class PASMHelper
    {
        /// <summary>Asks the licence service for the feature's status; without a service the status is left as given.</summary>
        public static void FindFeatureStatus(IPASMService service, string feature, ref ePASM_FEATURE_STATUS status)
        {
            if (service != null)
            {
                service.FindFeatureStatus(feature, out status);
            }
        }
    }
}
