/*
 * Starts the WPF application. It reads MissingFiles.xml from the application's base directory,
 * turns each configured bundle into a DirectoryBundle model, and shows the main window with a view
 * model built from those bundles.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;

using MissingFiles.Configuration;
using MissingFiles.Models;
using MissingFiles.ViewModels;

namespace MissingFiles
{
    public partial class App : Application
    {
        const string ConfigurationFileName = "MissingFiles.xml";

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            // The path is built from the base directory, so the configuration is found next to the
            // program whatever the working directory is.
            string configurationPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ConfigurationFileName);
            MissingFilesConfiguration configuration = MissingFilesConfiguration.Load(configurationPath);
            DirectoryBundle[] directoryBundles = configuration.DirectoryBundles
                .Select(current => DirectoryBundle.FromConfiguration(current))
                .ToArray();

            MainWindow = new MissingFiles.MainWindow();
            MainWindow.DataContext = new MissingFilesMainViewModel(directoryBundles);
            MainWindow.Show();
        }
    }
}
