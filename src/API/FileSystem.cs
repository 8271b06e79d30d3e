using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using EltaRo.Model;

namespace EltaRo.API
{
    public static class FileSystem
    {
        static readonly HttpClient client = new HttpClient();

        /// <summary>
        /// Removes the folder with everything in it; a missing folder is left as it is.
        /// </summary>
        public static void DeleteDirectory(string path)
        {
            if (Directory.Exists(path))
                Directory.Delete(path, true);
        }

        /// <summary>
        /// Every file under the folder, subfolders included.
        /// </summary>
        public static List<FileInfo> ListFiles(DirectoryInfo dir)
        {
            return dir.GetFiles("*", SearchOption.AllDirectories).ToList();
        }

        /// <summary>
        /// Puts every file of the source folder into the target folder, copying when keepOriginal
        /// and moving otherwise. Returns how many files failed, so 0 is success.
        /// </summary>
        public static int CopyFolder(string source, string target, bool keepOriginal)
        {
            Directory.CreateDirectory(target);
            var failed = 0;
            foreach (var file in new DirectoryInfo(source).GetFiles())
            {
                try
                {
                    var destination = Path.Combine(target, file.Name);
                    if (keepOriginal)
                        file.CopyTo(destination, true);
                    else
                        file.MoveTo(destination, true);
                }
                catch (Exception)
                {
                    failed++;
                }
            }
            return failed;
        }

        /// <summary>
        /// Quick-formats the removable drive ("E:") as FAT32, the file system the bell
        /// controller's card uses. format.com needs administrator rights, so it is started
        /// elevated; Windows asks the user for consent. True when the drive was formatted.
        /// </summary>
        public static bool FormatDrive(string drive, ConvertStatus status)
        {
            try
            {
                status.Status = $"Formatting {drive} as FAT32 (quick), please allow it in the prompt";
                var info = new ProcessStartInfo
                {
                    FileName = "cmd.exe",
                    // echo. answers the "press ENTER when ready" prompt that removable drives get.
                    Arguments = $"/c echo.| format {drive} /FS:FAT32 /Q /X /V:BELL /Y",
                    Verb = "runas",
                    UseShellExecute = true,
                    WindowStyle = ProcessWindowStyle.Hidden
                };
                using (var process = Process.Start(info))
                {
                    process.WaitForExit();
                    status.Status = process.ExitCode == 0 ? $"Formatted {drive}" : $"Formatting {drive} failed with code {process.ExitCode}";
                    return process.ExitCode == 0;
                }
            }
            catch (Exception ex)
            {
                status.Status = $"Formatting {drive} failed: {ex.Message}";
                return false;
            }
        }

        /// <summary>
        /// The body of an HTTP GET; a failed request throws.
        /// </summary>
        public static byte[] DownloadData(string url)
        {
            return client.GetByteArrayAsync(url).GetAwaiter().GetResult();
        }

        public static void DownloadFile(string url, string path)
        {
            File.WriteAllBytes(path, DownloadData(url));
        }
    }
}
