/*
 * Writes both in-memory configs as one flat JSON object. The plugin copy goes into the iiko plugin
 * folder, and the service copy goes into the root folder that both loaders read.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.IO;
using System.Linq;

namespace ConfigManager.Helpers
{
    public static class SaveHelper
    {
        public static void SavePluginConfig()
        {
            var config = new JObject();

            // Each object is serialized and reparsed so its JsonProperty key names are used;
            // JObject.Add throws on a duplicate key, so the two models must never share a name.
            JObject.Parse(JsonConvert.SerializeObject(ConfigStorage.PluginConfig)).Properties().ToList().ForEach(prop =>
            {
                config.Add(prop.Name, prop.Value);
            });

            JObject.Parse(JsonConvert.SerializeObject(ConfigStorage.EtiquetteConfig)).Properties().ToList().ForEach(prop =>
            {
                config.Add(prop.Name, prop.Value);
            });

            // Throws if no plugins folder is found; the plugin subfolder itself is not created
            // here.
            File.WriteAllText(PathHelper.PluginConfigFilePath, JsonConvert.SerializeObject(config, Formatting.Indented));
        }

        public static void SaveServiceConfig()
        {
            var config = new JObject();

            JObject.Parse(JsonConvert.SerializeObject(ConfigStorage.PluginConfig)).Properties().ToList().ForEach(prop =>
            {
                config.Add(prop.Name, prop.Value);
            });

            JObject.Parse(JsonConvert.SerializeObject(ConfigStorage.EtiquetteConfig)).Properties().ToList().ForEach(prop =>
            {
                config.Add(prop.Name, prop.Value);
            });

            // Only the root folder is created; the plugin path is expected to exist already.
            if (!Directory.Exists(PathHelper.RootFolderPath))
            {
                Directory.CreateDirectory(PathHelper.RootFolderPath);
            }

            File.WriteAllText(PathHelper.ServiceConfigFilePath, JsonConvert.SerializeObject(config, Formatting.Indented));
        }
    }
}
