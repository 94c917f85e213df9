using System;
using System.IO;
using System.Windows;
using System.Windows.Interop;

namespace DalreTia.Example
{
    /// <summary>
    /// Does the native host's part: a window, the plug-in manager gluing the explorer control into
    /// it, and the file selections that the manager reports printed to the console.
    /// </summary>
    internal static class Program
    {
        [STAThread]
        private static void Main()
        {
            var window = new Window { Title = "DalreTia example host", Width = 900, Height = 600 };
            var supervisor = new AppDomainManagerSupervisor();
            supervisor.OnFileSelected += path => Console.WriteLine(path);

            // The window's handle exists once its source is initialized.
            window.SourceInitialized += (sender, e) =>
            {
                supervisor.Start(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DalreTia.dll"), "DalreTia");
                supervisor.GlueVisual(new WindowInteropHelper(window).Handle, "DalreTia.SfmExplorer", 0, 0, 880, 560, "DalreTia.Example");
                supervisor.SetProperty("Culture", "en-US");
            };
            window.Closed += (sender, e) => supervisor.Stop();

            new Application().Run(window);
        }
    }
}
