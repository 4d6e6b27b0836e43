/*
 * Reads the same service config file as EtiquetteConfigLoader into ConfigStorage.PluginConfig,
 * taking only its own keys; a missing file throws instead of keeping the current object.
 */
using ConfigManager.Models;
using Newtonsoft.Json;
using System;
using System.IO;

namespace ConfigManager.Helpers
{
    public static class PluginConfigLoader
    {
        public static void Load()
        {
            if (File.Exists(PathHelper.ServiceConfigFilePath))
            {
                ConfigStorage.PluginConfig = JsonConvert.DeserializeObject<PluginConfig>(File.ReadAllText(PathHelper.ServiceConfigFilePath));

                return;

            }
            throw new Exception($"File {PathHelper.ServiceConfigFilePath} not exists");
        }
    }
}
