/*
 * Installs an Office add-in package for the current user. The constructor first creates a shortcut
 * and copies the sample and manual folders out of the local Data folder. OnLoaded then starts a
 * background worker whose DoWork prepares a per-user folder under AppData, takes a zip from the
 * bundled Data folder or downloads one, extracts it and runs the extracted setup.exe. DoWork sets
 * the static directoryPath, and the Remove helpers and RunSetupFile all read it, so they can only
 * run after it is assigned. Cleanup runs before extraction and again after setup finishes.
 */
namespace ExDEGASetup {
    using System.Diagnostics;
    using System;
    using System.IO;
    using System.ComponentModel;
    using System.IO.Compression;
    using System.Net;
    using System.Windows;

    public partial class MainWindow : System.Windows.Window {
        /// <summary>
        /// Per-user install folder ending in a backslash. It stays null until DoWork assigns it,
        /// and every path here is built by plain concatenation onto it.
        /// </summary>
        private static string directoryPath;
        private const string urlInfo = "https://www.contoso.example/downloads/ExDEGA/version.info";
        /// <summary>
        /// URL prefix for the package. The version text and ".zip" are appended to it, and %20
        /// encodes the space that the bundled zip name also has between prefix and version.
        /// </summary>
        private const string urlExDEGA = "https://www.contoso.example/downloads/ExDEGA/ExDEGA%20";
        
        public MainWindow() {
            Create_Shortcut();
            InitializeComponent();
        }

        /// <summary>
        /// Downloads the version file into path, removes every "_T" from its text, and uses the
        /// result to build the zip URL. For example, text "1.2_T" gives prefix + "1.2.zip", which
        /// is saved as data.zip. path must end with a separator. A failed download raises
        /// WebException, which DoWork reports.
        /// </summary>
        private void SetupFileDownload(string path) {
            using (WebClient wc = new WebClient()) {
                //web에 저장된 setup파일을 로컬경로로 다운로드 함
                wc.DownloadFile(urlInfo, path + "version.info");

                string version = File.ReadAllText(path + "version.info");
                version = version.Replace("_T", "");

                wc.DownloadFile(urlExDEGA + version + ".zip", path + "data.zip");
            }
        }

        /// <summary>
        /// Starts setup.exe hidden from the install folder and blocks until it exits. It then also
        /// waits on the first running VSTOInstaller process, so that cleanup does not delete files
        /// while that process still runs. This method runs on the worker thread, so closing the
        /// window goes through the Dispatcher.
        /// </summary>
        private void RunSetupFile() {
            ProcessStartInfo psi = new ProcessStartInfo();
            psi.FileName = directoryPath + "setup.exe";

            psi.WindowStyle = ProcessWindowStyle.Hidden;
            psi.CreateNoWindow = true;

            using (Process proc = Process.Start(psi)) {
                proc.WaitForExit();

                Process[] processes = Process.GetProcessesByName("VSTOInstaller");
                if (processes.Length > 0) {
                    processes[0].WaitForExit();
                }

                RemoveApplicationFiles();
                RemoveSetupFile();

                this.Dispatcher.Invoke(() =>
                {
                    Close();
                });
            }
        }

        /// <summary>
        /// Deletes the downloaded or copied inputs once extraction is done. File.Delete does
        /// nothing when a file is absent.
        /// </summary>
        private static void RemoveDownloadFile() {
            File.Delete(directoryPath + "version.info");
            File.Delete(directoryPath + "data.zip");
        }

        private static void RemoveSetupFile() {
            File.Delete(directoryPath + "setup.exe");
            File.Delete(directoryPath + "ExDEGA.vsto");
        }

        /// <summary>
        /// Empties and removes the extracted Application Files folder. It returns early when the
        /// folder is missing, so it can also run on a fresh install folder.
        /// </summary>
        private static void RemoveApplicationFiles() {
            DirectoryInfo di = new DirectoryInfo(directoryPath + "Application Files");

            if (!di.Exists) return;

            foreach (FileInfo file in di.GetFiles()) {
                file.Delete();
            }
            foreach (DirectoryInfo dir in di.GetDirectories()) {
                dir.Delete(true);
            }

            Directory.Delete(directoryPath + "Application Files");
        }

        /// <summary>
        /// Runs the install off the UI thread; WorkerCompleted closes the window when the worker is
        /// done.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs args) {
            BackgroundWorker worker = new BackgroundWorker();

            worker.DoWork += new DoWorkEventHandler(DoWork);
            worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(WorkerCompleted);

            worker.RunWorkerAsync();
        }

        private void WorkerCompleted(object sender, RunWorkerCompletedEventArgs args) {
            Close();
        }

        private void DoWork(object sender, DoWorkEventArgs args) {
            try {
                // The trailing backslash lets the helpers append file names directly.
                directoryPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\" + "lordalor" + "\\" + "ExDEGA" + "\\";

                if(!Directory.Exists(directoryPath)) {
                    Directory.CreateDirectory(directoryPath);
                }

                // Clears leftovers of an earlier run before extracting, because
                // ZipFile.ExtractToDirectory throws if a target file already exists.
                RemoveApplicationFiles();
                RemoveSetupFile();

                //Registry Setting. 
                using (var domains = Microsoft.Win32.Registry.CurrentUser.CreateSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Internet Settings\\ZoneMap\\Domains"))
                using (var domain = domains.CreateSubKey("contoso.example"))
                using (var key = domain.CreateSubKey("www")) {
                    // Writes the value 2 for the https scheme under the host's www subkey in the
                    // current user's ZoneMap Domains. CreateSubKey opens the keys when they
                    // already exist.
                    key.SetValue("https", 2);
                }

                string zipPath = "data.zip";
                // The bundled Data folder is preferred. Either branch leaves the package at
                // directoryPath + data.zip.
                if (FindSetupFile()) {
                    CopySetupFile(directoryPath);
                }
                else {
                    //setup 파일 다운로드
                    SetupFileDownload(directoryPath);
                    zipPath = "data.zip";
                }

                //압축 해제
                ZipFile.ExtractToDirectory(directoryPath + zipPath, directoryPath);

                //사용한 리소스 제거
                RemoveDownloadFile();

                this.Dispatcher.Invoke(() =>
                {
                    
                });

                // Blocks this worker thread until setup and any installer process finish.
                RunSetupFile();
            }
            catch (WebException) {
                // Network failures show a message asking the user to check the connection, and any
                // other exception shows its full text. In both cases the worker completes and
                // WorkerCompleted closes the window.
                MessageBox.Show("인터넷 환경이 원활하지 않습니다. 인터넷 연결을 확인해 주세요.", "Contoso");
            }

            catch (Exception exc) {
                MessageBox.Show(exc.ToString());
            }
        }

        /// <summary>
        /// Copies the bundled zip, whose name is the prefix, a space and the version text,
        /// overwriting any existing data.zip. Unlike the download branch, the text is used without
        /// removing "_T".
        /// </summary>
        private void CopySetupFile(string setupPath) {
            string path = AppDomain.CurrentDomain.BaseDirectory + "Data\\";

            string version = File.ReadAllText(path + "version.info");
            File.Copy(path + "ExDEGA " + version + ".zip", setupPath + "data.zip", true);
        }

        /// <summary>
        /// Returns true only when Data holds version.info and the zip it names. Any missing piece
        /// sends DoWork to the download branch.
        /// </summary>
        private bool FindSetupFile() {
            string path = AppDomain.CurrentDomain.BaseDirectory + "Data\\";

            if (!Directory.Exists(path)) return false;

            //Data안에 데이터 없으면
            if (!File.Exists(path + "version.info")) return false;
            string version = File.ReadAllText(path + "version.info");

            if (!File.Exists(path + "ExDEGA " + version + ".zip")) return false;
            return true;
        }

        /// <summary>
        /// Creates a .lnk under a relative name that points at the program inside Data, then copies
        /// Sample_data and User_Manual out of Data. All relative paths resolve against the current
        /// directory, not the executable's folder. Any failure, such as a missing Data folder, is
        /// ignored.
        /// </summary>
        private void Create_Shortcut() {
            string strLnkFile = "ExDEGA_GraphicPlus_v2.0.lnk";

            string strTargetFile = @"Data\ExDEGA_GraphicPlus_v2.0\ExDEGA_GraphicPlus_v2.0.exe";
            string strTargetFolder = @"Data\ExDEGA_GraphicPlus_v2.0";

            string strSampleDataSource = @"Data\Sample_data";
            string strUserManualSource = @"Data\User_Manual";

            string strTargetFilePath = System.IO.Path.GetFullPath(strTargetFile);
            string strTargetFolderPath = System.IO.Path.GetFullPath(strTargetFolder);

            string sampleDataPath = System.IO.Path.GetFullPath(@"Sample_data");
            string sampleDataSourcePath = System.IO.Path.GetFullPath(strSampleDataSource);
            string userManualSourcePath = System.IO.Path.GetFullPath(strUserManualSource);
            string userManualPath = System.IO.Path.GetFullPath(@"User_Manual");
            try {
                IWshRuntimeLibrary.WshShell objWsh = new IWshRuntimeLibrary.WshShell();

                IWshRuntimeLibrary.IWshShortcut objLink = (IWshRuntimeLibrary.IWshShortcut)objWsh.CreateShortcut(strLnkFile);

                objLink.TargetPath = strTargetFilePath;
                objLink.WorkingDirectory = strTargetFolderPath;

                objLink.Save();

                CopyFolder(sampleDataSourcePath, sampleDataPath);
                CopyFolder(userManualSourcePath, userManualPath);
            }
            catch (Exception) {
            }
        }
        /// <summary>
        /// Recursively copies the files and subfolders of source into dest, creating folders as
        /// needed and overwriting files with the same name. It throws if source does not exist.
        /// </summary>
        public void CopyFolder(string source, string dest)
        {
            if (!Directory.Exists(dest))
            {
                Directory.CreateDirectory(dest);

            }

            string[] files = Directory.GetFiles(source);
            string[] dirs = Directory.GetDirectories(source);

            foreach (string file in files)
            {
                string name = System.IO.Path.GetFileName(file);
                string destFile = System.IO.Path.Combine(dest, name);
                File.Copy(file, destFile, true);
            }
            foreach (string dir in dirs)
            {
                CopyFolder(dir, System.IO.Path.Combine(dest, System.IO.Path.GetFileName(dir)));
            }
        }
    }
}
