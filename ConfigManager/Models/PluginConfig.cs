/*
 * Plugin settings stored as public fields. IikoPluginsFolderPath, when it names an existing
 * directory, is searched before the default folders.
 */
using Newtonsoft.Json;

namespace ConfigManager.Models
{
    public class PluginConfig
    {
        [JsonProperty("iiko_plugins_folder_path")]
        public string IikoPluginsFolderPath;

        [JsonProperty("update_server")]
        public string UpdateServer;

        [JsonProperty("enabled_extended_logging")]
        public bool IsEnabledExtendedLogging;
    }
}
