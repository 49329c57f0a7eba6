using RtDevDetectorLib;

namespace Cyrofen.FensaVik.MediaImporter
{
    public partial class ImportPluginDetectorDelegate
    {
        /// <summary>
        /// The detector, created and started on first use and again once it has been uninitialized;
        /// its device events are handled here. A detector that fails to start throws and is not kept.
        /// </summary>
        public RtDeviceDetectorProxyClass RtDeviceDetectorProxy
        {
            get
            {
                lock (this)
                {
                    if (_RtDeviceDetectorProxy == null || !_RtDeviceDetectorProxy.IsInitialized)
                    {
                        RtDeviceDetectorProxyClass proxy = new RtDeviceDetectorProxyClass();
                        proxy.Init();
                        proxy.OnDeviceAdded += _RtDeviceDetectorProxy_OnDeviceAdded;
                        proxy.OnDeviceRemoved += _RtDeviceDetectorProxy_OnDeviceRemoved;
                        _RtDeviceDetectorProxy = proxy;
                    }
                    return _RtDeviceDetectorProxy;
                }
            }
        }
    }
}
