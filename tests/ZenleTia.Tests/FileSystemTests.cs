/*
 * Tests FileSystem's download, copy-or-move and list-and-delete helpers against real files and a
 * local HTTP server. Each test instance gets its own temporary folder, which Dispose removes with
 * everything in it. Make fills that folder with small files whose text is their own relative path.
 * The download test serves exactly three requests from an HttpListener on a free loopback port.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using EltaRo.API;
using Xunit;

namespace ZenleTia.Tests
{
    public class FileSystemTests : IDisposable
    {
        readonly string folder = Directory.CreateTempSubdirectory().FullName;
        public void Dispose() => Directory.Delete(folder, true);

        /// <summary>
        /// Creates any missing parent folders first, then writes the relative path as the file's
        /// text, so a later read shows which source file ended up where.
        /// </summary>
        string Make(string relative)
        {
            var path = Path.Combine(folder, relative);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, relative);
            return path;
        }

        [Fact]
        public async Task PanchangamMonthIsDownloadedAndSplitIntoFields()
        {
            // Port 0 lets the system pick a free port. The probe is stopped again so HttpListener
            // can take that port for the URL.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var url = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/";
            probe.Stop();
            using var listener = new HttpListener();
            listener.Prefixes.Add(url);
            listener.Start();
            var server = Task.Run(() =>
            {
                // The three requests match the three download calls below; a fourth would never be
                // answered.
                for (int i = 0; i < 3; i++)
                {
                    var context = listener.GetContext();
                    var body = context.Request.Url.AbsolutePath switch
                    {
                        "/max.txt" => "20270131",
                        "/2701.txt" => "1207020304050601\n1307120305040601",
                        _ => null
                    };
                    // Unknown paths get 404, which GetByteArrayAsync turns into an
                    // HttpRequestException.
                    if (body == null)
                        context.Response.StatusCode = 404;
                    else
                        context.Response.OutputStream.Write(Encoding.ASCII.GetBytes(body));
                    context.Response.Close();
                }
            });

            Assert.Equal("20270131", Encoding.ASCII.GetString(FileSystem.DownloadData(url + "max.txt")));
            var month = Path.Combine(folder, "2701.txt");
            FileSystem.DownloadFile(url + "2701.txt", month);
            Assert.ThrowsAny<HttpRequestException>(() => FileSystem.DownloadData(url + "2702.txt"));
            // The timeout turns a server loop that never gets its three requests into a test
            // failure rather than a hang.
            await server.WaitAsync(TimeSpan.FromSeconds(5));

            // PlayPanchangam reads the day, then the AY, AM, AD, AW, AT and AS clip numbers.
            var fields = Utility.SplitInParts(File.ReadAllLines(month)[1], 2).ToArray();
            // The second line "1307120305040601" splits into eight two-character fields.
            Assert.Equal(new[] { "13", "07", "12", "03", "05", "04", "06", "01" }, fields);
            // An odd length leaves a one-character last part.
            Assert.Equal(new[] { "13", "0" }, Utility.SplitInParts("130", 2));
        }

        [Fact]
        public void ReleaseFolderIsCopiedOrMovedToTheDrive()
        {
            var release = Path.Combine(folder, "Release");
            Make("Release/BELL.TXT");
            Make("Release/F1.ahm");

            Assert.Equal(0, FileSystem.CopyFolder(release, Path.Combine(folder, "kept"), true));
            Assert.Equal(2, Directory.GetFiles(release).Length);
            Assert.Equal("Release/F1.ahm", File.ReadAllText(Path.Combine(folder, "kept", "F1.ahm")));

            // A folder in the way of F1.ahm makes that one file fail.
            Directory.CreateDirectory(Path.Combine(folder, "blocked", "F1.ahm"));
            // Only F1.ahm fails: CopyFolder counts each failed file and goes on, so BELL.TXT still
            // copies.
            Assert.Equal(1, FileSystem.CopyFolder(release, Path.Combine(folder, "blocked"), true));

            // With keepOriginal false the files are moved, so the release folder ends empty and
            // the card folder holds both.
            Assert.Equal(0, FileSystem.CopyFolder(release, Path.Combine(folder, "card"), false));
            Assert.Empty(Directory.GetFiles(release));
            Assert.Equal(2, Directory.GetFiles(Path.Combine(folder, "card")).Length);
        }

        [Fact]
        public void ArchiveFolderIsListedAndDeleted()
        {
            var archive = Path.Combine(folder, "zip-temp");
            Make("zip-temp/2.wav");
            Make("zip-temp/disc/10.wav");

            // ListFiles searches subfolders too, so disc/10.wav is found; sorted as text, "10.wav"
            // comes before "2.wav".
            Assert.Equal(new[] { "10.wav", "2.wav" }, FileSystem.ListFiles(new DirectoryInfo(archive)).Select(f => f.Name).OrderBy(n => n));

            FileSystem.DeleteDirectory(archive);
            Assert.False(Directory.Exists(archive));
            // Deleting a folder that no longer exists must not throw.
            FileSystem.DeleteDirectory(archive);
        }
    }
}
