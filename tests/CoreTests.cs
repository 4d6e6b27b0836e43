using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using ConfigManager.Models;
using Core;
using Core.Extensions;
using Core.Helpers;
using Core.Registry;
using LogManager;
using RegistryInstalled = Microsoft.Win32.Registry;
using Xunit;

namespace Backend.Tests
{
    public class CoreTests : IDisposable
    {
        private readonly HttpListener UpdateServer = new HttpListener();
        private readonly Dictionary<string, string> ServedFiles = new Dictionary<string, string>();
        private readonly string Server;

        public CoreTests()
        {
            var freePort = new TcpListener(IPAddress.Loopback, 0);
            freePort.Start();
            Server = $"http://127.0.0.1:{((IPEndPoint)freePort.LocalEndpoint).Port}/";
            freePort.Stop();
            UpdateServer.Prefixes.Add(Server);
            UpdateServer.Start();
            Task.Run(Serve);
        }

        public void Dispose() => UpdateServer.Close();

        private async Task Serve()
        {
            while (UpdateServer.IsListening)
            {
                var context = await UpdateServer.GetContextAsync();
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
            ServedFiles["/iiko-etiquette/plugin/dev/version"] = "{ 1.2.3 }\r\n";
            ServedFiles["/iiko-etiquette/version_control/dev/version"] = "{\n\t2.0.1\n}";

            Assert.Equal("1.2.3", WebHelper.GetLastPluginVersion(Server));
            Assert.Equal("2.0.1", WebHelper.GetLastServiceVersion(Server));

            ServedFiles["/iiko-etiquette/plugin/dev/version"] = " {} \n";
            Assert.Throws<Exception>(() => WebHelper.GetLastPluginVersion(Server));
        }

        [Fact]
        public void DownloadWebFileWritesTheServedBytes()
        {
            ServedFiles["/iiko-etiquette/plugin/dev/1.2.3.zip"] = "PK release 1.2.3";
            var savePath = Path.GetTempFileName();

            WebHelper.DownloadWebFile(WebHelper.GetUrlPluginReleaseZip(Server, "1.2.3"), savePath);

            Assert.Equal("PK release 1.2.3", File.ReadAllText(savePath));
        }

        [Fact]
        public void UrlBuildersGiveTheUpdateServerPaths()
        {
            const string server = "http://127.0.0.1:8000";
            Assert.Equal("http://127.0.0.1:8000/iiko-etiquette/plugin/dev/1.2.3.zip", WebHelper.GetUrlPluginReleaseZip(server, "1.2.3"));
            Assert.Equal("http://127.0.0.1:8000/iiko-etiquette/version_control/dev/PluginUpdaterService.exe", WebHelper.GetPluginUpdaterServiceLoadUrl(server));
            Assert.Equal("http://127.0.0.1:8000/iiko-etiquette/version_control/dev/PluginUpdaterServicePackages.zip", WebHelper.GetPackagesPluginUpdaterServiceLoadUrl(server));
            Assert.Equal("http://127.0.0.1:8000/iiko-etiquette/version_control/dev/UpdaterService.exe", WebHelper.GetUpdaterServiceLoadUrl(server));
            Assert.Equal("http://127.0.0.1:8000/iiko-etiquette/version_control/dev/UpdaterServicePackages.zip", WebHelper.GetPackagesUpdaterServiceLoadUrl(server));
            Assert.Throws<ArgumentNullException>(() => WebHelper.GetLastPluginVersion(null));
        }

        [Fact]
        public void VersionControlValuesAreWrittenAndReadBack()
        {
            Registry.Current.WriteRegistryValue("tests_version", "1.2.3");
            Registry.Current.WriteRegistryValue("tests_count", 7, Microsoft.Win32.RegistryValueKind.DWord);

            Assert.Equal("1.2.3", Registry.Current.ReadRegistryValue("tests_version", "none"));
            Assert.Equal(7, Registry.Current.ReadRegistryValue("tests_count", (object)0));
            Assert.Equal("none", Registry.Current.ReadRegistryValue("tests_missing", "none"));
            using (var key = RegistryInstalled.LocalMachine.OpenSubKey(@"SOFTWARE\EtiquettePluginVersionControl"))
            {
                Assert.Equal("1.2.3", key.GetValue("tests_version"));
            }
        }

        [Fact]
        public void ServiceStartGroupIsEventLog()
        {
            PriorityRunHelper.SetPriority("EtiquetteTestsService");

            using (var key = RegistryInstalled.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\EtiquetteTestsService"))
            {
                Assert.Equal("Event Log", key.GetValue("Group"));
            }
        }

        [Fact]
        public void OldTlcSetsTheClientValueAndLogsTheAccessRuleFailure()
        {
            OldTlcHelper.SetOldTlc(new Logger("tests"));

            using (var key = RegistryInstalled.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Control\SecurityProviders\SCHANNEL\Protocols\TLS 1.2\Client"))
            {
                Assert.Equal(0, key.GetValue("DisabledByDefault"));
            }
            Assert.Contains("[ERR] TLS 1.2 Add", LogManagerTests.TodayLog());
            Assert.Contains("PlatformNotSupportedException", LogManagerTests.TodayLog());
        }

        [Fact]
        public void JsonAndUriExtensions()
        {
            var config = new PluginConfig { UpdateServer = "http://127.0.0.1:8000", IsEnabledExtendedLogging = true };

            var copy = config.ToJson().JsonDeserialize<PluginConfig>();

            Assert.Equal(config.UpdateServer, copy.UpdateServer);
            Assert.True(copy.IsEnabledExtendedLogging);
            Assert.Equal(string.Empty, ((object)null).ToJson());
            Assert.Equal(new Uri("http://127.0.0.1:8000/"), new Uri("http://127.0.0.1:8000/iiko-etiquette/plugin/dev/version").GetBaseUri());
        }

        [Fact]
        public void CommandRunsThroughCmd()
        {
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

            CMD.Run($"echo ran > '{path}'");

            Assert.Equal("ran\n", File.ReadAllText(path));
        }

        [Fact]
        public void ServiceIsInstalledThenUninstalledWithInstallUtil()
        {
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
            var path = Path.Combine(folder, "Etiquette Updater.exe");

            CMD.RunInstallService(path);
            CMD.RunUninstallService(path);

            Assert.Equal($"Install {path}\nUninstall {path}\n", File.ReadAllText(Path.Combine(folder, "Etiquette Updater.InstallLog")));
        }

        [Fact]
        public void FrontRunsOnlyWhileItsProcessRuns()
        {
            Assert.False(IikoHelper.IsFrontRun);
            var front = Process.Start(new ProcessStartInfo("iiko-front") { UseShellExecute = false, WorkingDirectory = Path.GetTempPath() });
            try
            {
                for (var wait = 0; wait < 100 && !IikoHelper.IsFrontRun; wait++) Thread.Sleep(100);
                Assert.True(IikoHelper.IsFrontRun);
            }
            finally
            {
                front.Kill();
                front.WaitForExit();
            }
            Assert.False(IikoHelper.IsFrontRun);
        }
    }
}
