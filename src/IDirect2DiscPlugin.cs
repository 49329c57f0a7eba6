/*
 * Contract between importer and plugin: the plugin's view, the application service, and callbacks
 * for leaving the menu page, format changes and data-model messages.
 */
namespace Cyrofen.FensaVik.MediaImporter
{
    public interface IDirect2DiscPlugin
    {
        object PluginView { get;}
        Cyrofen.FensaVik.PluginCommon.IAppService ApplicationService { get;}
        void LeaveD2DMenuSettingPage();
        void ProjectFmt_SelectionChanged();
        void D2dDataModel_Callback(Cyrofen.FensaVik.Create.Authoring.D2DDataModel.DTDMessage msg, object sender);
    }
}
