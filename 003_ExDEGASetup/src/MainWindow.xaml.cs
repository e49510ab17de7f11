/*
 * The window drives an installer. On construction it creates a shortcut and moves sample and
 * manual folders out of Data. Once loaded, a background worker clears leftovers in a per-user
 * AppData folder and writes a zone-map entry. It then gets the package zip from the local Data
 * folder or by download and extracts it there. It runs the extracted setup.exe hidden, deletes the
 * extracted files and closes the window. DoWork must set the static directoryPath before any
 * Remove or Run method uses it.
 */
using Microsoft.Win32;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Windows;
using System.Windows.Threading;

namespace ExDEGASetup
{
    /// <summary>
    /// MainWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Set in DoWork. It ends with a backslash because every method appends a bare file name to
        /// it.
        /// </summary>
        static string directoryPath;

        const string urlInfo = @"https://www.setup-vendor.example/files/ExDEGA/version.info";
        /// <summary>
        /// The version text and ".zip" are appended to this; %20 encodes the space in the remote
        /// file name.
        /// </summary>
        const string urlExDEGA = @"https://www.setup-vendor.example/files/ExDEGA/ExDEGA%20";

        public MainWindow()
        {
            // Runs before InitializeComponent. Relative paths in it resolve against the process
            // working directory.
            Create_Shortcut();
            InitializeComponent();
        } 
        /// <summary>
        /// Downloads version.info into path, strips "_T" from its text and downloads the matching
        /// zip as data.zip. For example, content "1.2_T" gives "ExDEGA%201.2.zip". A failed
        /// download raises WebException, which DoWork's handler shows.
        /// </summary>
        private void SetupFileDownload(string path)
        {
            using (WebClient webClient = new WebClient())
            {
                webClient.DownloadFile(urlInfo, path + "version.info");

                string version = File.ReadAllText(path + "version.info");
                version = version.Replace("_T", "");

                webClient.DownloadFile(urlExDEGA + version + ".zip", path + "data.zip");
            }
        }

        /// <summary>
        /// Called on the worker thread and blocks it until installation finishes.
        /// </summary>
        private void RunSetupFile()
        {
            // 버전 설치 파일을 실행 (기본값)
            var subProcess = new System.Diagnostics.ProcessStartInfo();
            subProcess.FileName = directoryPath + "setup.exe";
            subProcess.WindowStyle = ProcessWindowStyle.Hidden;
            subProcess.CreateNoWindow = true;

            using (var process = Process.Start(subProcess))
            {
                process.WaitForExit();

                // setup.exe can hand off to a VSTOInstaller process. Waiting for the first one
                // found keeps cleanup from starting while files are still in use.
                var installer = System.Diagnostics.Process.GetProcessesByName("VSTOInstaller");
                if (installer.Length > 0)
                {
                    installer[0].WaitForExit();
                }

                RemoveApplicationFiles();
                RemoveSetupFile();

                // Close must run on the UI thread, so it is marshalled from the worker thread.
                Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                delegate ()
                {
                    Close();
                }));
            }

        }
        /// <summary>
        /// File.Delete does not throw for a missing file. That matters here because version.info
        /// exists only after a download.
        /// </summary>
        private static void RemoveDownloadFile()
        {
            File.Delete(directoryPath + "version.info");
            File.Delete(directoryPath + "data.zip");
        }

        private static void RemoveSetupFile()
        {
            File.Delete(directoryPath + "setup.exe");
            File.Delete(directoryPath + "ExDEGA.vsto");
        }

        /// <summary>
        /// Empties the folder first because the non-recursive Directory.Delete requires an empty
        /// directory. If the folder is absent, it returns without doing anything.
        /// </summary>
        private static void RemoveApplicationFiles()
        {
            // Application Files 안에 있는 버전 폴더 제거
            DirectoryInfo di = new DirectoryInfo(directoryPath + "Application Files");

            if (!di.Exists)
                return;

            foreach (FileInfo file in di.GetFiles())
                file.Delete();

            foreach (DirectoryInfo subDirectory in di.GetDirectories())
                subDirectory.Delete(true);

            Directory.Delete(directoryPath + "Application Files");
        }

        /// <summary>
        /// DoWork runs on a thread-pool thread, so the window stays responsive; WorkerCompleted is
        /// raised back on the UI thread.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs args)
        {
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += DoWork;
            worker.RunWorkerCompleted += WorkerCompleted;
            worker.RunWorkerAsync();
        }
        
        /// <summary>
        /// Also runs after DoWork has caught and shown an error.
        /// </summary>
        private void WorkerCompleted(object sender, RunWorkerCompletedEventArgs args)
        {
            Close();
        }
        private void DoWork(object sender, DoWorkEventArgs args)
        {
            try
            {
                directoryPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData) + "\\lordalor\\ExDEGA\\";

                if (!Directory.Exists(directoryPath))
                {
                    Directory.CreateDirectory(directoryPath);
                }

                // Clears a previous run's extracted files, because ExtractToDirectory throws if a
                // target file already exists.
                RemoveApplicationFiles();
                RemoveSetupFile();

                // Writes DWORD 2 for the https scheme of host www under the user's ZoneMap Domains
                // key. CreateSubKey also opens keys that already exist, so a rerun overwrites the
                // value.
                using (var domains = Registry.CurrentUser.CreateSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Internet Settings\\ZoneMap\\Domains"))
                using (var domain = domains.CreateSubKey("setup-vendor.example"))
                using (var key = domain.CreateSubKey("www"))
                {
                    key.SetValue("https", 0x2, RegistryValueKind.DWord);
                }

                string fileName = "data.zip";

                // Prefers a package bundled beside the executable; either branch leaves data.zip
                // in directoryPath.
                if (FindSetupFile())
                {
                    CopySetupFile(directoryPath);
                }
                else
                {
                    SetupFileDownload(directoryPath);
                    fileName = "data.zip";
                }

                ZipFile.ExtractToDirectory(directoryPath + fileName, directoryPath);
                RemoveDownloadFile();

                Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() => { }));

                RunSetupFile();
            }
            catch (WebException)
            {
                // Network failures get a fixed connection message; any other exception is shown in
                // full.
                MessageBox.Show("인터넷 환경이 원활하지 않습니다. 인터넷 연결을 확인해 주세요.", "테스트랩");
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>
        /// Copies "ExDEGA &lt;version&gt;.zip" over setupPath's data.zip, using the version read
        /// from Data\version.info. It assumes FindSetupFile returned true, and unlike the download
        /// path it does not strip "_T".
        /// </summary>
        private void CopySetupFile(string setupPath)
        {
            string dataPath = AppDomain.CurrentDomain.BaseDirectory + "Data\\";
            string version = File.ReadAllText(dataPath + "version.info");
            File.Copy(dataPath + "ExDEGA " + version + ".zip", setupPath + "data.zip", true);
        }
        /// <summary>
        /// Returns true only if Data, its version.info and the zip named from that file's content
        /// all exist under the executable's base directory.
        /// </summary>
        private bool FindSetupFile()
        {
            string dataPath = AppDomain.CurrentDomain.BaseDirectory + "Data\\";
            
            if (!Directory.Exists(dataPath))
            {
                return false;
            }

            if(!File.Exists(dataPath + "version.info"))
            {
                return false;
            }

            string version = File.ReadAllText(dataPath + "version.info");

            if (!File.Exists(dataPath + "ExDEGA " + version + ".zip"))
            {
                return false;
            }

            return true;
        }

        private void Create_Shortcut()
        {
            // All these relative paths resolve against the current working directory, not the
            // executable's folder.
            string shortcutLocation = "ExDEGA_Graphic+V1.0.lnk";

            // 바로가기 파일의 Taget path
            string targetPath = @"Data\ExDEGA_Graphic+V1.0\ExDEGA_Graphic+V1.0.exe";
            string workingDirectory = @"Data\ExDEGA_Graphic+V1.0";

            string graphicSampleFolder = @"Graphic_Sample";
            string dataGraphicSampleFolder = @"Data\Graphic_Sample";

            string dataManualFolder = @"Data\User_Manual";
            string manualFolder = @"User_Manual";

            string fullTargetPath = Path.GetFullPath(targetPath);
            string fullWorkingDirectory = Path.GetFullPath(workingDirectory);

            string fullGraphicSampleFolder = Path.GetFullPath(graphicSampleFolder);
            string fullDataGraphicSampleFolder = Path.GetFullPath(dataGraphicSampleFolder);

            string fullDataManualFolder = Path.GetFullPath(dataManualFolder);
            string fullManualFolder = Path.GetFullPath(manualFolder);

            try
            {
                var shell = new IWshRuntimeLibrary.WshShell();
                var wsShortcut = (IWshRuntimeLibrary.IWshShortcut)shell.CreateShortcut(shortcutLocation);

                wsShortcut.TargetPath = fullTargetPath;
                wsShortcut.WorkingDirectory = fullWorkingDirectory;
                wsShortcut.Save();

                // On later runs the Data folders are already gone, so both moves are skipped. If a
                // destination already exists, Directory.Move throws and the catch below shows the
                // error.
                if (Directory.Exists(fullDataGraphicSampleFolder)) Directory.Move(fullDataGraphicSampleFolder, fullGraphicSampleFolder);
                if (Directory.Exists(fullDataManualFolder)) Directory.Move(fullDataManualFolder, fullManualFolder);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }
    }
}
