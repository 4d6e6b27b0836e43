/*
 * xUnit tests that round-trip the plug-in and etiquette configs through the files SaveHelper
 * writes. xUnit builds a new instance per test, so the constructor seeds ConfigStorage with known
 * values and Dispose resets both configs to empty objects. ConfigStorage is static, so the
 * assembly attribute turns off parallel runs and tests in other classes cannot see these values
 * mid-test.
 */
using System;
using System.IO;
using ConfigManager;
using ConfigManager.Helpers;
using ConfigManager.Models;
using Newtonsoft.Json.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Backend.Tests
{
    public class ConfigManagerTests : IDisposable
    {
        public ConfigManagerTests()
        {
            ConfigStorage.PluginConfig = new PluginConfig { UpdateServer = "http://127.0.0.1:8000", IikoPluginsFolderPath = "Plugins" };
            ConfigStorage.EtiquetteConfig = new EtiquetteConfig { Token = "token", Server = "server", MachineToken = "machine" };
        }

        public void Dispose()
        {
            ConfigStorage.PluginConfig = new PluginConfig();
            ConfigStorage.EtiquetteConfig = new EtiquetteConfig();
        }

        [Fact]
        public void ServiceConfigIsSavedAndLoadedBack()
        {
            SaveHelper.SaveServiceConfig();
            // Nulling both configs after the save proves the asserted values come from the file,
            // not from memory.
            ConfigStorage.PluginConfig = null;
            ConfigStorage.EtiquetteConfig = null;

            PluginConfigLoader.Load();
            EtiquetteConfigLoader.Load();

            Assert.Equal("http://127.0.0.1:8000", ConfigStorage.PluginConfig.UpdateServer);
            Assert.Equal("Plugins", ConfigStorage.PluginConfig.IikoPluginsFolderPath);
            Assert.Equal("token", ConfigStorage.EtiquetteConfig.Token);
            Assert.Equal("machine", ConfigStorage.EtiquetteConfig.MachineToken);

            // With the service config file gone, both loaders must throw exactly Exception, since
            // Assert.Throws does not accept a subclass.
            File.Delete(PathHelper.ServiceConfigFilePath);
            Assert.Throws<Exception>(() => PluginConfigLoader.Load());
            Assert.Throws<Exception>(() => EtiquetteConfigLoader.Load());
        }

        [Fact]
        public void PluginConfigIsSavedIntoThePluginFolder()
        {
            Directory.CreateDirectory(Path.Combine("C:/Program Files/iiko/iikoRMS/Front.Net/Plugins", PathHelper.PLUGIN_FOLDER_NAME));

            SaveHelper.SavePluginConfig();

            // The plug-in config file uses snake_case keys and carries the etiquette token as well
            // as the update server.
            var config = JObject.Parse(File.ReadAllText(PathHelper.PluginConfigFilePath));
            Assert.Equal("http://127.0.0.1:8000", (string)config["update_server"]);
            Assert.Equal("token", (string)config["etiquette_token"]);

            // Points IikoPluginsFolderPath at the parent of a fresh temp folder named
            // PLUGIN_FOLDER_NAME, so the second save must land at that folder plus
            // CONFIG_FILE_NAME, showing the path follows the config value.
            ConfigStorage.PluginConfig.IikoPluginsFolderPath = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString(), PathHelper.PLUGIN_FOLDER_NAME)).Parent.FullName;
            SaveHelper.SavePluginConfig();
            Assert.True(File.Exists(Path.Combine(ConfigStorage.PluginConfig.IikoPluginsFolderPath, PathHelper.PLUGIN_FOLDER_NAME, PathHelper.CONFIG_FILE_NAME)));
        }
    }
}
