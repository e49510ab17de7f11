/*
 * Drives the add-in's start dialog, which both launches report processing and downloads and
 * installs new add-in builds. The window is its own binding source, so the property setters raise
 * change notifications for the start and update buttons, the version text and the progress
 * description. Start runs the add-in's start routine on a background worker and closes the dialog
 * with a result. Update is offered when the update check passes, or unlocked by holding the right
 * mouse button for five seconds and entering a password. It downloads a zip into a folder under
 * the roaming application data folder, extracts it, runs its setup program and then deletes what
 * it unpacked. Work done off the UI thread goes back through the Dispatcher for message boxes and
 * property changes.
 */
using ExcelAddIn1.Dialogs;
using ExcelAddIn1.Models;
using Microsoft.Win32;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace ExcelAddIn1.Control
{
    /// <summary>
    /// ExDEGADlg.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class ExDEGADlg : Window, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string name) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));

        /// <summary>
        /// A one-shot five-second timer. Right-button down starts it and right-button up stops it,
        /// so the hidden test-version prompt opens only if the button is held for the full five
        /// seconds.
        /// </summary>
        System.Timers.Timer hiddenTimer;

        bool isStartEnabled = false;
        public bool IsStartEnabled
        {
            get => isStartEnabled;
            set
            {
                isStartEnabled = value;
                OnPropertyChanged("IsStartEnabled");
            }
        }

        bool isUpdateEnabled = false;
        public bool IsUpdateEnabled
        {
            get => isUpdateEnabled;
            set
            {
                isUpdateEnabled = value;
                OnPropertyChanged("IsUpdateEnabled");
            }
        }

        string version;
        public string Version
        {
            get => version;
            set
            {
                version = value;
                OnPropertyChanged("Version");
            }
        }
        public string Info1
        {
            get;
            set;
        }

        string desc;
        /// <summary>
        /// Chooses between the test and the regular package. It is set just before each update
        /// worker starts and is read by the download, the error message and the post-install check.
        /// </summary>
        private bool testVersionUpdate = false;

        public string Description
        {
            get => desc;
            set
            {
                desc = value;
                OnPropertyChanged("Description");
            }
        }
        public ExDEGADlg()
        {
            InitializeComponent();
            // The window binds to its own properties, which is why each setter raises
            // PropertyChanged.
            this.DataContext = this;
            try
            {
                Version = "Version " + Globals.ExDEGAAddIn.Version;
                Info1 = "이 엑셀 파일은 예시랩 레포트 입니다.\nExDEGA를 사용 할 수 있습니다.";
                IsStartEnabled = true;
                // The update button starts enabled only when ExDEGAUpdater.UpdateCheck returns
                // true for the running version.
                IsUpdateEnabled = ExDEGAUpdater.UpdateCheck(Globals.ExDEGAAddIn.Version);

                hiddenTimer = new System.Timers.Timer();
                hiddenTimer.Interval = 5000f;
                hiddenTimer.Enabled = false;
                hiddenTimer.Elapsed += loopTimerEvent;
                hiddenTimer.AutoReset = false;
            }
            catch (System.Exception excep)
            {
                MessageBox.Show(excep.ToString(), "ExDEGA");
            }
        }

        private void loopTimerEvent(object sender, System.Timers.ElapsedEventArgs e)
        {
            // Elapsed runs on a thread-pool thread, so the password dialog and the prompts are
            // created on the UI thread through Dispatcher.Invoke.
            this.Dispatcher.Invoke(new System.Action(() =>
            {
                try
                {
                    PasswordDlg owner = new PasswordDlg();
                    owner.Owner = this;
                    if (owner.ShowDialog() == true)
                    {
                        MessageBoxResult result = MessageBox.Show(this, "테스트 버전(" + ExDEGAUpdater.New + "-T" + ")을 설치를 진행합니다.", "ExDEGA", MessageBoxButton.YesNo);
                        if (result == MessageBoxResult.Yes)
                        {
                            testVersionUpdate = true;
                            BackgroundWorker backgroundWorker = new BackgroundWorker();
                            backgroundWorker.DoWork += OnExDEGAUpdate;
                            backgroundWorker.RunWorkerAsync();
                        }
                    }
                }
                catch (Exception excep){
                    MessageBox.Show(excep.ToString());
                }
            }));
        }

        private void OnStart_Click(object sender, RoutedEventArgs e)
        {
            // Both buttons are disabled so that neither start nor update can run again while the
            // worker is busy.
            IsStartEnabled = false;
            IsUpdateEnabled = false;
            BackgroundWorker backgroundWorker = new BackgroundWorker();
            backgroundWorker.DoWork += OnExDEGAStart;
            // Completed handles only a failure: it shows the exception from OnExDEGAStart and
            // closes the dialog with false. On success the worker itself has already closed the
            // dialog with true.
            backgroundWorker.RunWorkerCompleted += (s, args) =>
            {
                if (args.Error != null)
                {
                    MessageBox.Show(this, args.Error.ToString(), "ExDEGA");
                    this.DialogResult = false;
                }
            };
            backgroundWorker.RunWorkerAsync();
        }

        private void OnExDEGAStart(object sender, DoWorkEventArgs e)
        {
            this.Dispatcher.Invoke(new System.Action(() =>
            {
                // The progress text depends on whether the open report passes IsLUVCheck: it reads
                // "reading" when it does and "updating" when it does not.
                if (Globals.ExDEGAAddIn.OpenReportInfo.IsLUVCheck())
                {
                    Description = "레포트 데이터 읽는 중...";
                }
                else
                {
                    Description = "레포트 데이터 업데이트 중...";
                }
            }));
            // Runs on the worker thread, outside the Dispatcher call, so the dialog stays
            // responsive while the add-in processes the report. An exception here skips the close
            // below and reaches RunWorkerCompleted.
            Globals.ExDEGAAddIn.OnExDEGAStart();
            this.Dispatcher.Invoke(new System.Action(() =>
            {
                this.DialogResult = true;
                this.Close();
            }));
        }

        private void OnUpdateCheck_Click(object sender, RoutedEventArgs e)
        {
            MessageBoxResult result = MessageBox.Show(this, "새 버전(" + ExDEGAUpdater.New + ")이 있습니다. 업데이트 하세요.", "ExDEGA", MessageBoxButton.YesNo);
            if (result == MessageBoxResult.Yes)
            {
                // The regular package is chosen here; the hidden timer path sets the flag to true
                // instead.
                testVersionUpdate = false;
                BackgroundWorker backgroundWorker = new BackgroundWorker();
                backgroundWorker.DoWork += OnExDEGAUpdate;
                backgroundWorker.RunWorkerAsync();
            }
        }
        /// <summary>
        /// Set at the start of OnExDEGAUpdate and used by every Remove helper and by RunSetupFile,
        /// so those must run only after it is set.
        /// </summary>
        string directoryPath = null;
        private void OnExDEGAUpdate(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            try
            {
                // The folder that receives the download, the extracted setup files and their
                // leftovers.
                directoryPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\lordalor\ExDEGA\";
                if (Directory.Exists(directoryPath) == false)
                {
                    Directory.CreateDirectory(directoryPath);
                }

                // Leftovers from an earlier install are deleted first, because
                // ZipFile.ExtractToDirectory throws when a file it would write already exists.
                RemoveApplicationFiles();
                RemoveSetupFile();

                // Before downloading, writes the value 2 under "https" for the "www" key of the
                // update host in the current user's Internet Settings zone map.
                using (RegistryKey regkey = Registry.CurrentUser.CreateSubKey(@"Software\\Microsoft\\Windows\\CurrentVersion\\Internet Settings\\ZoneMap\\Domains"))
                using (RegistryKey domain = regkey.CreateSubKey("updates.example"))
                using (RegistryKey www = domain.CreateSubKey("www"))
                {
                    www.SetValue("https", 2);
                }
                SetupFileDownload(directoryPath, testVersionUpdate);
                string targetZipFile = "data.zip";
                // Extracts into the same folder, so the setup.exe that RunSetupFile starts comes
                // from this archive.
                ZipFile.ExtractToDirectory(directoryPath + targetZipFile, directoryPath);

                RemoveDownloadFile();
                RunSetupFile(testVersionUpdate);
            }
            catch (WebException)
            {
                // A failed download lands here. For a test update this is reported as no test
                // build being available; otherwise it is reported as a general update failure.
                this.Dispatcher.Invoke(new System.Action(() =>
                {
                    if (testVersionUpdate)
                    {
                        MessageBox.Show(this, "테스트 버전이 없습니다.", "예시랩");
                    }
                    else
                    {
                        MessageBox.Show(this, "문제가 있어 업데이트하지 못했습니다.\n예시랩에 문의 해주시기 바랍니다.", "예시랩");
                    }
                }));
            }
            catch (System.Exception excep)
            {
                // Any other failure, such as an extraction or setup error, shows the full
                // exception text.
                this.Dispatcher.Invoke(new System.Action(() =>
                {
                    MessageBox.Show(this, excep.ToString());
                }));
            }
        }

        private void SetupFileDownload(string path, bool test_version)
        {
            using (var client = new WebClient())
            {
                // version.info holds the build name that forms the package file name, and %20
                // encodes a space. A version.info of 5.1 fetches "ExDEGA 5.1.zip", or "ExDEGA
                // 5.1-T.zip" for a test build.
                client.DownloadFile("https://www.updates.example/ExDEGA/version.info", path + "version.info");
                string version = File.ReadAllText(path + "version.info");
                if (test_version)
                {
                    client.DownloadFile("https://www.updates.example/ExDEGA/ExDEGA%20" + version + "-T.zip", path + "data.zip");
                }
                else
                {
                    client.DownloadFile("https://www.updates.example/ExDEGA/ExDEGA%20" + version + ".zip", path + "data.zip");
                }
            }
        }

        private void RunSetupFile(bool test_version)
        {
            ProcessStartInfo processStartInfo = new ProcessStartInfo();
            processStartInfo.FileName = directoryPath + "setup.exe";
            processStartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            processStartInfo.CreateNoWindow = true;
            using (Process process = Process.Start(processStartInfo))
            {
                process.WaitForExit();
                // After setup.exe exits, the code also waits for the first running process named
                // VSTOInstaller, if there is one, before judging the result.
                Process[] vsto = Process.GetProcessesByName("VSTOInstaller");
                if (vsto.Length > 0)
                {
                    vsto[0].WaitForExit();
                }
                this.Dispatcher.Invoke(new System.Action(() =>
                {
                    string version = Globals.ExDEGAAddIn.Version;
                    // The install counts as done for a test build, or when the add-in's reported
                    // Version equals ExDEGAUpdater.New. For example, New "5.1" with Version still
                    // "5.0" gives the cancelled message.
                    if (test_version || ExDEGAUpdater.New.Equals(version))
                    {
                        IsUpdateEnabled = false;
                        MessageBoxResult result = MessageBox.Show("ExDEGA 업데이트가 완료되었습니다.\n업데이트 내용이 적용되기 위해서는 엑셀을 다시 시작해야 합니다.\n종료 하시겠습니까?",
                           "예시랩", MessageBoxButton.YesNo, MessageBoxImage.Question);
                        if (result == MessageBoxResult.Yes)
                        {
                            this.Close();
                            // Closes the dialog and quits Excel, which the prompt says is needed
                            // for the update to take effect.
                            Globals.ExDEGAAddIn.Application.Quit();
                        }
                    }
                    else
                    {
                        MessageBox.Show("ExDEGA 업데이트를 취소했습니다.", "예시랩",
                            MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                }));

                // Dispatcher.Invoke is synchronous, so these deletions wait until the user has
                // answered the prompt.
                RemoveApplicationFiles();
                RemoveSetupFile();
            }
        }

        private void RemoveDownloadFile()
        {
            // File.Delete does not throw for a missing file, so these calls tolerate files that
            // were never downloaded.
            File.Delete(directoryPath + "version.info");
            File.Delete(directoryPath + "data.zip");
        }

        private void RemoveSetupFile()
        {
            File.Delete(directoryPath + "setup.exe");
            File.Delete(directoryPath + "ExDEGA.vsto");
        }

        private void RemoveApplicationFiles()
        {
            System.IO.DirectoryInfo directoryInfo = new System.IO.DirectoryInfo(directoryPath + "Application Files");
            // Returns quietly when there is nothing to remove.
            if (System.IO.Directory.Exists(directoryPath+ "Application Files")==false)
                return;

            foreach (var file in directoryInfo.GetFiles())
                file.Delete();

            foreach (var subDirectory in directoryInfo.GetDirectories())
                subDirectory.Delete(true);

            // Directory.Delete without the recursive flag needs an empty folder, which is why the
            // two loops above empty it first.
            Directory.Delete(directoryPath + "Application Files");
        }

        private void OnMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            hiddenTimer.Enabled = true;
        }

        private void OnMouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            hiddenTimer.Enabled = false;
        }
    }
}
