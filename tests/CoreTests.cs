/*
 * xUnit tests for the Core helpers: the registry wrapper, service priority, the old-TLS switch,
 * the JSON and URI extensions, the CMD runner and the iiko Front process check. Several tests read
 * HKLM directly through Microsoft.Win32.Registry, aliased as Win32Registry to avoid clashing with
 * Core.Registry, to check where a helper wrote. The CMD test relies on seq, echo and false being
 * runnable and expects a \n line end.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using ConfigManager.Models;
using Core;
using Core.Extensions;
using Core.Helpers;
using Core.Registry;
using LogManager;
using Win32Registry = Microsoft.Win32.Registry;
using Xunit;

namespace Backend.Tests
{
    public class CoreTests
    {
        [Fact]
        public void VersionControlValuesAreWrittenAndReadBack()
        {
            Registry.Current.WriteRegistryValue("tests_version", "1.2.3");
            // A DWord value comes back as a boxed int, so the object-typed read below can equal 7.
            Registry.Current.WriteRegistryValue("tests_count", 7, Microsoft.Win32.RegistryValueKind.DWord);

            Assert.Equal("1.2.3", Registry.Current.ReadRegistryValue("tests_version", "none"));
            Assert.Equal(7, Registry.Current.ReadRegistryValue("tests_count", (object)0));
            // A missing name yields the given default instead of throwing.
            Assert.Equal("none", Registry.Current.ReadRegistryValue("tests_missing", "none"));
            // Reading the key directly checks that the wrapper writes under
            // HKLM\SOFTWARE\EtiquettePluginVersionControl.
            using (var key = Win32Registry.LocalMachine.OpenSubKey(@"SOFTWARE\EtiquettePluginVersionControl"))
            {
                Assert.Equal("1.2.3", key.GetValue("tests_version"));
            }
        }

        [Fact]
        public void ServiceStartGroupIsEventLog()
        {
            // The Group value under a service's key names its load-order group; SetPriority must
            // set it to "Event Log".
            PriorityRunHelper.SetPriority("EtiquetteTestsService");

            using (var key = Win32Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\EtiquetteTestsService"))
            {
                Assert.Equal("Event Log", key.GetValue("Group"));
            }
        }

        [Fact]
        public void OldTlcSetsTheClientValueAndLogsTheAccessRuleFailure()
        {
            // SetOldTlc must set DisabledByDefault to 0 under the TLS 1.2 Client key and also log
            // an error starting "TLS 1.2 Add" that carries a PlatformNotSupportedException, so
            // that failure does not stop the registry write.
            OldTlcHelper.SetOldTlc(new Logger("tests"));

            using (var key = Win32Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Control\SecurityProviders\SCHANNEL\Protocols\TLS 1.2\Client"))
            {
                Assert.Equal(0, key.GetValue("DisabledByDefault"));
            }
            var log = LogManagerTests.TodayLog();
            Assert.Contains("[ERR] TLS 1.2 Add", log);
            Assert.Contains("PlatformNotSupportedException", log);
        }

        [Fact]
        public void JsonAndUriExtensions()
        {
            var config = new PluginConfig { UpdateServer = "http://127.0.0.1:8000", IsEnabledExtendedLogging = true };

            // Round-trips a config through ToJson and JsonDeserialize; a null object serialises to
            // an empty string, not "null".
            var copy = config.ToJson().JsonDeserialize<PluginConfig>();

            Assert.Equal(config.UpdateServer, copy.UpdateServer);
            Assert.True(copy.IsEnabledExtendedLogging);
            Assert.Equal(string.Empty, ((object)null).ToJson());
            // GetBaseUri keeps only the scheme, host and port, plus the root slash.
            Assert.Equal(new Uri("http://127.0.0.1:8000/"), new Uri("http://127.0.0.1:8000/iiko-etiquette/plugin/dev/version").GetBaseUri());
        }

        [Fact]
        public void CommandRunsThroughCmd()
        {
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

            // seq prints 100000 lines before the file is written, so the read succeeds only if Run
            // waits for the whole command.
            CMD.Run($"seq 100000 && echo ran > '{path}'");

            Assert.Equal("ran\n", File.ReadAllText(path));
            // A command that exits non-zero makes Run throw exactly Exception.
            Assert.Throws<Exception>(() => CMD.Run("false"));
        }

        [Fact]
        public void ServiceIsInstalledThenUninstalledWithInstallUtil()
        {
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
            var path = Path.Combine(folder, "Etiquette Updater.exe");

            CMD.RunInstallService(path);
            CMD.RunUninstallService(path);

            // The install log beside the exe takes the exe's name without .exe plus .InstallLog
            // and gets one line per call, in call order.
            Assert.Equal($"Install {path}\nUninstall {path}\n", File.ReadAllText(Path.Combine(folder, "Etiquette Updater.InstallLog")));
        }

        [Fact]
        public void FrontRunsOnlyWhileItsProcessRuns()
        {
            Assert.False(IikoHelper.IsFrontRun);
            var front = Process.Start(new ProcessStartInfo("iiko-front") { UseShellExecute = false, WorkingDirectory = Path.GetTempPath() });
            try
            {
                // Polls up to 100 times at 100 ms, about 10 s, for the started iiko-front process
                // to be seen.
                for (var wait = 0; wait < 100 && !IikoHelper.IsFrontRun; wait++) Thread.Sleep(100);
                Assert.True(IikoHelper.IsFrontRun);
            }
            finally
            {
                // Kill and WaitForExit sit in finally so the process is gone even when an assert
                // fails, and before the last check that IsFrontRun is false again.
                front.Kill();
                front.WaitForExit();
            }
            Assert.False(IikoHelper.IsFrontRun);
        }
    }
}
