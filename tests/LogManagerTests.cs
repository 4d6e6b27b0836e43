/*
 * xUnit test that the Logger appends info, warning, error and exception lines to the day's log
 * file, with extended logging both off and on. TodayLog, also used by other test classes, builds
 * that file's path from the service logs folder, today's date as dd-MM-yyyy and the current
 * process name.
 */
using System;
using System.Diagnostics;
using System.IO;
using ConfigManager;
using ConfigManager.Helpers;
using LogManager;
using Xunit;

namespace Backend.Tests
{
    public class LogManagerTests
    {
        internal static string TodayLog()
        {
            var path = Path.Combine(PathHelper.ServiceLogsFolderPath, $"{DateTime.Now:dd-MM-yyyy}_{Process.GetCurrentProcess().ProcessName}.log");
            return File.ReadAllText(path);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void EveryCallAppendsALineToTheDayLog(bool extendedLogging)
        {
            // This changes the shared static config, so finally resets it to false whether or not
            // the asserts pass.
            ConfigStorage.PluginConfig.IsEnabledExtendedLogging = extendedLogging;
            try
            {
                var logger = new Logger("tests");
                // A fresh Guid in each message keeps earlier lines in the same day's file from
                // matching.
                var id = Guid.NewGuid();
                logger.Info($"info {id}");
                logger.Warning($"warning {id}");
                logger.Error($"error {id}");
                logger.Error(new InvalidOperationException($"failure {id}"), $"exception {id}");

                var log = TodayLog();
                Assert.Contains($"[INF] info {id}", log);
                Assert.Contains($"[WRN] warning {id}", log);
                Assert.Contains($"[ERR] error {id}", log);
                Assert.Contains($"[ERR] exception {id}", log);
                // The exception's type and message must appear in addition to the message passed
                // with it.
                Assert.Contains($"InvalidOperationException: failure {id}", log);
            }
            finally
            {
                ConfigStorage.PluginConfig.IsEnabledExtendedLogging = false;
            }
        }
    }
}
