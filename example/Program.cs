/*
 * Console program that saves the update server given as its first argument into the service config
 * and loads both configs back from it. It then runs a Worker every five seconds until Enter is
 * pressed; each tick asks that server for the last plug-in version, writes it to the registry and
 * downloads that version's release zip into the temp folder. The action reads the server from
 * ConfigStorage on each tick, so the configs must be loaded before Start.
 */
using System;
using System.IO;
using ConfigManager;
using ConfigManager.Helpers;
using Core.Helpers;
using Core.Registry;
using LogManager;
using Workers;

namespace Example
{
    // A caller's part: checks the update server for the plug-in's last version until Enter is pressed.
    public static class Program
    {
        public static void Main(string[] args)
        {
            // args[0] is required; run with no arguments, this throws IndexOutOfRangeException
            // before anything is saved.
            ConfigStorage.PluginConfig.UpdateServer = args[0];
            SaveHelper.SaveServiceConfig();
            // Loading comes after the save, so the loaders read back the server just set; the
            // tests show Load throws when the service config file is missing.
            PluginConfigLoader.Load();
            EtiquetteConfigLoader.Load();

            var logger = new Logger("example");
            using (var worker = new Worker("plugin update", TimeSpan.FromSeconds(5), logger))
            {
                worker.Action = log =>
                {
                    var server = ConfigStorage.PluginConfig.UpdateServer;
                    var version = WebHelper.GetLastPluginVersion(server);
                    Registry.Current.WriteRegistryValue("plugin_version", version);

                    // The temp folder is created before each download, so the zip always has a
                    // folder to land in, e.g. version 1.2.3 gives 1.2.3.zip there.
                    Directory.CreateDirectory(PathHelper.TempFolderPath);
                    var zipPath = Path.Combine(PathHelper.TempFolderPath, $"{version}.zip");
                    WebHelper.DownloadWebFile(WebHelper.GetUrlPluginReleaseZip(server, version), zipPath);

                    var done = $"Last plugin version {version} written to the registry, its zip downloaded to {zipPath}";
                    Console.WriteLine(done);
                    log.Info(done);
                };

                Console.WriteLine($"iiko Front runs: {IikoHelper.IsFrontRun}");
                worker.Start();
                Console.WriteLine("Press Enter to stop");
                Console.ReadLine();
            }
        }
    }
}
