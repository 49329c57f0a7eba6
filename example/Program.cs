// Example host: it does the host's part and no more. It creates the stand-in app service, gives it
// the [PluginInfo("Import")] plug-ins of the MediaImporter assembly, starts the daemons among them
// (ImportProxyPlugin) through StartService and shows the import page (MediaImporterPlugin) in its
// window: each view a plug-in navigates to becomes the window's content.
using System;
using System.ComponentModel.Design;
using System.Linq;
using System.Windows;
using Cyrofen.FensaVik.MediaImporter;
using Cyrofen.FensaVik.PluginCommon;

static class Program
{
    [STAThread]
    static void Main()
    {
        Application app = new Application();
        Window window = new Window { Title = "MediaImporter example", Width = 900, Height = 600 };
        HostAppService host = new HostAppService();
        host.Navigated += view => window.Content = view;

        var plugins = typeof(MediaImporterPlugin).Assembly.GetTypes()
            .Where(t => typeof(IMediaPlugin).IsAssignableFrom(t) && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null
                && t.GetCustomAttributes(typeof(PluginInfoAttribute), false).Cast<PluginInfoAttribute>().Any(a => a.Category == "Import"))
            .Select(t => (IMediaPlugin)Activator.CreateInstance(t))
            .ToList();
        plugins.ForEach(host.RegisterPlugin);

        ServiceContainer services = new ServiceContainer();
        services.AddService(typeof(IAppService), host);
        services.AddService(typeof(IAppBehavior), host);
        foreach (IMediaDaemon daemon in plugins.OfType<IMediaDaemon>())
        {
            daemon.StartService(services);
        }

        IMediaPlugin page = plugins.OfType<MediaImporterPlugin>().First();
        page.Initialize(host);
        page.Execute();
        app.Run(window);
    }
}
