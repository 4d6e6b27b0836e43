/*
 * xUnit tests that run WebHelper against a local HttpListener acting as the update server. Each
 * test gets its own instance, so the constructor picks a free loopback port, starts the listener
 * and a background loop that answers each request with the body mapped to its path in ServedFiles,
 * or with 404 and "not found". Dispose closes the listener, which stops the loop. The paths put
 * into ServedFiles spell out which URLs the helpers request.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Core.Helpers;
using Xunit;

namespace Backend.Tests
{
    public class WebHelperTests : IDisposable
    {
        private readonly HttpListener UpdateServer = new HttpListener();
        private readonly Dictionary<string, string> ServedFiles = new Dictionary<string, string>();
        private readonly string Server;

        public WebHelperTests()
        {
            // Binding port 0 lets the OS pick an unused port, which is then released for
            // HttpListener to take.
            var freePort = new TcpListener(IPAddress.Loopback, 0);
            freePort.Start();
            Server = $"http://127.0.0.1:{((IPEndPoint)freePort.LocalEndpoint).Port}/";
            freePort.Stop();
            UpdateServer.Prefixes.Add(Server);
            UpdateServer.Start();
            // Serve runs on the thread pool and is not awaited; it keeps answering while the
            // listener listens.
            Task.Run(Serve);
        }

        public void Dispose() => UpdateServer.Close();

        private async Task Serve()
        {
            while (UpdateServer.IsListening)
            {
                var context = await UpdateServer.GetContextAsync();
                // Only the URL's absolute path is matched, so a query string does not change the
                // lookup.
                var found = ServedFiles.TryGetValue(context.Request.Url.AbsolutePath, out var body);
                var bytes = Encoding.UTF8.GetBytes(body ?? "not found");
                context.Response.StatusCode = found ? 200 : 404;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        [Fact]
        public void LastVersionsAreReadWithBracesAndWhiteSpaceStripped()
        {
            // Version files hold the number in braces with spaces, tabs and line ends around it;
            // both forms must reduce to the bare version.
            ServedFiles["/iiko-etiquette/plugin/dev/version"] = "{ 1.2.3 }\r\n";
            ServedFiles["/iiko-etiquette/version_control/dev/version"] = "{\n\t2.0.1\n}";

            Assert.Equal("1.2.3", WebHelper.GetLastPluginVersion(Server));
            Assert.Equal("2.0.1", WebHelper.GetLastServiceVersion(Server));

            // Empty braces leave no version, and GetLastPluginVersion must throw exactly
            // Exception, as it must for the 404 once the entry is removed.
            ServedFiles["/iiko-etiquette/plugin/dev/version"] = " {} \n";
            Assert.Throws<Exception>(() => WebHelper.GetLastPluginVersion(Server));

            ServedFiles.Remove("/iiko-etiquette/plugin/dev/version");
            Assert.Throws<Exception>(() => WebHelper.GetLastPluginVersion(Server));
        }

        [Fact]
        public void DownloadWebFileWritesTheServedBytes()
        {
            ServedFiles["/iiko-etiquette/plugin/dev/1.2.3.zip"] = "PK release 1.2.3";
            // GetTempFileName creates an empty file, so the download has to overwrite an existing
            // file.
            var savePath = Path.GetTempFileName();

            WebHelper.DownloadWebFile(WebHelper.GetUrlPluginReleaseZip(Server, "1.2.3"), savePath);

            Assert.Equal("PK release 1.2.3", File.ReadAllText(savePath));
            // An unknown version gets a 404, which makes DownloadWebFile throw exactly Exception.
            Assert.Throws<Exception>(() => WebHelper.DownloadWebFile(WebHelper.GetUrlPluginReleaseZip(Server, "9.9.9"), savePath));
        }

        [Fact]
        public void UrlBuildersGiveTheUpdateServerPaths()
        {
            // The server is given without a trailing slash; each builder must add exactly one
            // before the path.
            const string server = "http://127.0.0.1:8000";
            Assert.Equal("http://127.0.0.1:8000/iiko-etiquette/plugin/dev/1.2.3.zip", WebHelper.GetUrlPluginReleaseZip(server, "1.2.3"));
            Assert.Equal("http://127.0.0.1:8000/iiko-etiquette/version_control/dev/PluginUpdaterService.exe", WebHelper.GetPluginUpdaterServiceLoadUrl(server));
            Assert.Equal("http://127.0.0.1:8000/iiko-etiquette/version_control/dev/PluginUpdaterServicePackages.zip", WebHelper.GetPackagesPluginUpdaterServiceLoadUrl(server));
            Assert.Equal("http://127.0.0.1:8000/iiko-etiquette/version_control/dev/UpdaterService.exe", WebHelper.GetUpdaterServiceLoadUrl(server));
            Assert.Equal("http://127.0.0.1:8000/iiko-etiquette/version_control/dev/UpdaterServicePackages.zip", WebHelper.GetPackagesUpdaterServiceLoadUrl(server));
            // A null server fails with ArgumentNullException, not the plain Exception used for bad
            // responses.
            Assert.Throws<ArgumentNullException>(() => WebHelper.GetLastPluginVersion(null));
        }
    }
}
