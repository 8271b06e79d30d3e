/*
 * Starts the WPF application by building the main window, loading the stored licence from
 * application settings and, if none loads, showing a licensing dialog whose closing callback
 * checks again and shuts the application down if the check still fails. It also holds shared paths
 * and limits as static properties, and a static logger that appends a timestamped line to a text
 * file before passing the bare message to an optional delegate. A helper can restart the entry
 * assembly elevated when the process is not in the Administrators role.
 */
using EltaRo.Dialogs;
using MaterialDesignThemes.Wpf;
using Newtonsoft.Json;
using CyriVex.Security;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows;
using EltaRo.Properties;

namespace EltaRo
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        public static readonly string APP_NAME = "ZenleTia 1.0.3";
        public static string APP_WEB_PATH { get; } = "https://vendor.example/product/happy-bells-church-bell/";
        public static string GDRIVE_PATH { get; } = "https://vendor.example/downloads/audios/";
        public static string PANJANGAM_PATH { get; } = "https://vendor.example/d/downloads/audios/panjangam-index/";
        public static string FileFormats { get; } = "*.mp3; *.m4a; *.mp4; *.wav; *.wma; *.aac; *.enc";
        public static string RootPath { get; } = "./";
        /// <summary>
        /// Static property initializers run in textual order, so RootPath is set before DataPath
        /// reads it, and DataPath before the XML paths; all resolve against the current working
        /// directory.
        /// </summary>
        public static string DataPath { get; } = RootPath + "Datas/";
        public static string PanjangamPath { get; } = RootPath + "Panjangam/";
        public static string GroupXMLPath { get; } = DataPath + "Groups.xml";
        public static string PlayListXMLPath { get; } = DataPath + "PlayList.xml";
        private static string LOG_PATH { get; } = "Log.txt";
        public static int MaxAudioFile
        {
            get { return 1500; }
        }

        public delegate void DoLog(string message);

        /// <summary>
        /// Optional callback that receives only the message text, without level or timestamp; while
        /// null, logging goes to the file alone.
        /// </summary>
        public static DoLog Logger { get; set; }
        public static Model.LoadingStatus Loading { get; } = new Model.LoadingStatus();

        public static LicenceEntity Licence { get; set; }

        public static MainWindow WindowMain;
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            Log("Application_Startup");
            MainWindow mainWindow = new MainWindow();
            WindowMain = mainWindow;
            mainWindow.updateLicence(); 
            // DialogHost.Show is not awaited, so mainWindow.Show below runs at once and the
            // dialog's closing callback decides later whether the application keeps running.
            if (!openMainWindow(mainWindow))
            {
                LicencingWindow window = new LicencingWindow();
                DialogHost.Show(new LicencingWindow(), delegate (object sndr, DialogClosingEventArgs eventArgs)
                {
                    if (!openMainWindow(mainWindow))
                        Current.Shutdown();
                });
            }
            mainWindow.Show();
        }

        /// <summary>
        /// Returns true whenever any licence loads, even an expired one; expiry only raises a
        /// warning, so the window still opens.
        /// </summary>
        private bool openMainWindow(MainWindow window)
        {
            Licence = checkLicence();
            if (Licence != null)
            {
                window.updateLicence();
                if (Licence.IsExpired)
                {
                    ShowLicenceExpired();
                }
                return true;
            }
            return false;
        }

        public static void ShowLicenceExpired()
        {
            MessageBox.Show($"Licence Expired as on {Licence.ExpiryDate.ToString("dd/MM/yyy")}\n" +
                "Still you can edit, but you can't convert!\n" +
                "Please contact us to renew it.", "Licence Expired", MessageBoxButton.OK, MessageBoxImage.Warning);
        }

        /// <summary>
        /// The settings string is decrypted into a RegResult, then LicenceEntity.Load decrypts its
        /// product code; any exception is logged and treated like a failed check by returning null.
        /// </summary>
        private LicenceEntity checkLicence()
        {
            try
            {
                RegResult reg = ProductInfo.Load(EltaRo.Properties.Settings.Default.Licence);
                LicenceEntity lic = new LicenceEntity();
                if (lic.Load(reg)) return lic;
            }
            catch(Exception ex)
            {
                Log(ex);
            }

            return null;
        }

        public static void Log(Exception ex)
        {
            // Only the exception message is written, not its type or stack trace.
            LogError( ex.Message);
        }

        public static void LogError(String fun, string msg)
        {
            Log("[ERROR]", msg, fun);
        }
        public static void LogError(string msg)
        {
            Log("[ERROR]", msg);
        }
        public static void Log(string message)
        {
            Log("[INFO]", message);
        }

        /// <summary>
        /// Builds "level [fun] timestamp ==&gt; message", with the bracketed function part only
        /// when fun is given; the file write comes first, so if it throws, the delegate is not
        /// called.
        /// </summary>
        public static void Log(string level, string message, String fun = null)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(level).Append(' ');
            if (fun != null) 
                sb.Append('[').Append(fun).Append("] ");
            sb.Append(DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss.fff ==> ")).Append(message).Append("\n\r");
            File.AppendAllText(LOG_PATH, sb.ToString());
            if (Logger != null)
                Logger(message);
        }

        /// <summary>
        /// Starting through the shell with the "runas" verb asks for elevation; on success the
        /// current instance shuts down, and if elevation is refused Process.Start throws, the text
        /// goes to the console and this instance keeps running unelevated.
        /// </summary>
        void AdminRelauncher()
        {
            if (!IsRunAsAdmin())
            {
                ProcessStartInfo proc = new ProcessStartInfo();
                proc.UseShellExecute = true;
                proc.WorkingDirectory = Environment.CurrentDirectory;
                proc.FileName = Assembly.GetEntryAssembly().CodeBase;
                proc.Verb = "runas";

                try
                {
                    Process.Start(proc);
                    Current.Shutdown();
                }
                catch (Exception ex)
                {
                    Console.WriteLine("This program must be run as an administrator! \n\n" + ex.ToString());
                }
            }
        }

        bool IsRunAsAdmin()
        {
            try
            {
                // Any failure while reading the current identity counts as not being an
                // administrator.
                return new System.Security.Principal.WindowsPrincipal(System.Security.Principal.WindowsIdentity.GetCurrent()).IsInRole(System.Security.Principal.WindowsBuiltInRole.Administrator);
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
