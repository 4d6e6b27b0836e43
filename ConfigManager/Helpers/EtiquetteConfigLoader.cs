/*
 * Reads the service config JSON from the shared root folder into ConfigStorage.EtiquetteConfig,
 * replacing the previous object; a missing file throws rather than keeping defaults.
 */
using ConfigManager.Models;
using Newtonsoft.Json;
using System;
using System.IO;

namespace ConfigManager.Helpers
{
    public static class EtiquetteConfigLoader
    {
        public static void Load()
        {
            if (File.Exists(PathHelper.ServiceConfigFilePath))
            {
                // The file also holds PluginConfig keys, which are ignored here.
                ConfigStorage.EtiquetteConfig = JsonConvert.DeserializeObject<EtiquetteConfig>(File.ReadAllText(PathHelper.ServiceConfigFilePath));

                return;

            }
            throw new Exception($"File {PathHelper.ServiceConfigFilePath} not exists");
        }
    }
}
