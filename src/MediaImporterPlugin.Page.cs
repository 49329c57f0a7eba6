using System.Windows.Controls;
using Cyrofen.FensaVik.PluginCommon;
using Cyrofen.FensaVik.SharedUI;

namespace Cyrofen.FensaVik.MediaImporter
{
    [PluginInfo("Import", "C35FEB3C-AC45-436c-B41D-99E18B5D7CD6")]
    public class MediaImporterPlugin : MediaPluginBase
    {
        ExternalPluginCallback _abortCallback = null;
        ExternalPluginCallback _completeCallback = null;
        MediaImporterView _MediaImporterView = null; //V of MVVM
        MediaImporterViewModel _MediaImporterViewModel = null; //VM of MVVM
        IMediaLibrary _MediaLibrary = null;
        bool _Loaded = false;

        public MediaImporterPlugin()
        {
        }

        /// <summary>
        /// Fetched lazily because _appService is not available when the plugin is constructed.
        /// </summary>
        public IMediaLibrary MediaLibrary
        {
            get
            {
                if (this._MediaLibrary == null)
                {
                    this._MediaLibrary = _appService.MediaLibrary;
                }
                return this._MediaLibrary;
            }
        }

        public void ExecuteImportPlugin(System.Type type, System.Collections.Generic.IList<IMediaBase> mediaItemList, Cyrofen.FensaVik.PluginCommon.ExternalPluginCallback abortCallback, Cyrofen.FensaVik.PluginCommon.ExternalPluginCallback completeCallback)
        {
            // The plugin is matched by exact runtime type; if none matches, nothing runs and
            // neither callback is stored.
            foreach (object plugin in _MediaImporterViewModel.MediaImporterDataModel.EntryPoints)
            {
                if (type == plugin.GetType())
                {
                    this._abortCallback = abortCallback;
                    this._completeCallback = completeCallback;
                    
                    DeviceImportPlugin instance = plugin as DeviceImportPlugin;
                    // Our own handlers are passed instead of the caller's so this view is
                    // navigated back to before the caller hears the result.
                    _appService.ExecuteExternalPlugin(instance, Cyrofen.FensaVik.PluginCommon.ExecutePurpose.Import, mediaItemList, new Cyrofen.FensaVik.PluginCommon.ExternalPluginCallback(AbortCallback), new Cyrofen.FensaVik.PluginCommon.ExternalPluginCallback(CompleteCallback));
                    break;
                }
            }
        }

        void _MediaImporterView_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // Loaded can fire each time the view is shown; the guard keeps the double-click
            // handler from being attached more than once.
            if (this._Loaded || null == this._MediaImporterView)
            {
                return;
            }
            this._Loaded = true;
            this._MediaImporterView.DeviceListBox.ItemsSource = this._MediaImporterViewModel.MediaImporterDataModel.EntryPoints;
            this._MediaImporterView.PreviewMouseDoubleClick += new System.Windows.Input.MouseButtonEventHandler(this._MediaImporterView_PreviewMouseDoubleClick);
        }

        void _MediaImporterView_PreviewMouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // The double-click may land on any child element, so the enclosing list item is
            // searched for; clicks outside an item are ignored.
            ListBoxItem currentProjectItem = CommonOperation.FindAncestor(typeof(ListBoxItem), e.OriginalSource as System.Windows.UIElement) as ListBoxItem;
            if (currentProjectItem != null)
            {
                DeviceImportPlugin item = currentProjectItem.DataContext as DeviceImportPlugin;
                // No media items are passed when a device is started from the list directly.
                _appService.ExecuteExternalPlugin(item, Cyrofen.FensaVik.PluginCommon.ExecutePurpose.Import, null, new Cyrofen.FensaVik.PluginCommon.ExternalPluginCallback(AbortCallback), new Cyrofen.FensaVik.PluginCommon.ExternalPluginCallback(CompleteCallback));
            }
        }

        void AbortCallback(IMediaPlugin externalPlugin)
        {
            OnExecuteCore();
            if (_abortCallback != null)
            {
                // Each caller callback fires at most once and is then cleared, so a later run
                // started by double-click does not reach a stale caller.
                _abortCallback(externalPlugin);
                _abortCallback = null;
            }
        }

        void CompleteCallback(IMediaPlugin externalPlugin)
        {
            OnExecuteCore();
            if (_completeCallback != null)
            {
                _completeCallback(externalPlugin);
                _completeCallback = null;
            }
        }

        protected override bool InitializeCore()
        {
            base.InitializeCore();
            //Prepare controls of MVVM
            _MediaImporterView = new MediaImporterView();
            _MediaImporterViewModel = new MediaImporterViewModel();
            _MediaImporterView.Loaded += new System.Windows.RoutedEventHandler(_MediaImporterView_Loaded);
            return true;
        }

        protected override void OnExecuteCore()
        {
            if (_appService != null)
            {
                _appService.Navigate(this._MediaImporterView, WorkflowTransitionEffect.FadeInOut, WorkspaceTrayState.Closed); //View UI initialize
            }
        }
         
        protected override void OnCleanup()
        {
            base.OnCleanup();
            // Unhooks the entry-point list so the view no longer holds the data model's
            // collection.
            _MediaImporterView.DeviceListBox.ItemsSource = null;
        }

        protected override void OnPreExecuteCore()
        {
            this._appService.HeaderController.MainTitle = base.Title;
            
        }
    }
}
