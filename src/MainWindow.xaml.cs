/*
 * Collects the application's roaming settings folder and any matching local printer-settings
 * folders into one zip file in the temp folder, then shows that file's path in the window. The
 * first click on the start button builds and saves the archive on the calling thread, updating the
 * progress bar from the zip library's save-progress events. Once the archive is saved, the same
 * button becomes a Close button and a second click shuts the application down.
 */
namespace SupportTool {
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.IO;
    using Ionic.Zip;

    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Set once the archive is saved, so btnStart_Click closes the application on the next
        /// click instead of zipping again.
        /// </summary>
        private bool _isComplete;

        public MainWindow()
        {
            InitializeComponent();
        }

        private void btnStart_Click(object sender, RoutedEventArgs e)
        {
            if (_isComplete)
            {
                Application.Current.Shutdown();
                return;
            }

            // The button stays disabled while the archive is built and is re-enabled only after
            // the path is shown.
            btnStart.IsEnabled = false;
            
            var zipPath = GatherAndZipLogs();
            
            boxPath.Text = zipPath;
            boxPath.Visibility = Visibility.Visible;
            btnStart.Content = SupportTool.Resources.SupportLoc.Close;
            btnStart.IsEnabled = true;
            _isComplete = true;
        }

        private string GatherAndZipLogs()
        {
            using (ZipFile zip = new ZipFile())
            {
                // Settings
                String roamingPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "DYMOConnect");
                if (Directory.Exists(roamingPath))
                {
                    zip.AddDirectory(roamingPath);
                }

                // Printer settings
                var localPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "DYMO");
                int i = 0;
                // A missing local folder yields an empty array, so the loop does nothing rather
                // than enumerating a nonexistent directory. Each match gets its own entry folder,
                // so three matches become Settings0, Settings1 and Settings2.
                foreach (String dirName in Directory.Exists(localPath) ? Directory.EnumerateDirectories(localPath, "DYMO.Windows.DCDesktop*") : Array.Empty<String>())
                {
                    zip.AddDirectory(dirName, string.Format("Settings{0}", i));
                    i++;
                }

                progressBar.Minimum = 0;
                String tempFile = Path.Combine(Path.GetTempPath(), "dymosupport.zip");
                zip.SaveProgress += ZipFile_SaveProgress;
                zip.Save(tempFile);

                return tempFile;
            }
        }

        /// <summary>
        /// Both the bar's maximum and value come from each event, so the bar follows whatever
        /// totals the library reports.
        /// </summary>
        private void ZipFile_SaveProgress(object sender, SaveProgressEventArgs e)
        {
            progressBar.Maximum = e.TotalBytesToTransfer;
            progressBar.Value = e.BytesTransferred;
        }
    }
}
