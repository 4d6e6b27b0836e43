/*
 * Builds every file and folder path the config tool uses, split between a root folder under common
 * application data and the iiko Front plugin folder. Every property is recomputed on each access,
 * so changing ConfigStorage.PluginConfig immediately changes PluginFolder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace ConfigManager.Helpers
{
    public static class PathHelper
    {
        public const string CONFIG_FILE_NAME = "config.json";
        public const string IIKO_PLUGINS_FOLDER_NAME = "Plugins";
        public const string PLUGIN_FOLDER_NAME = "Resto.Front.Api.EtiquettePlugin";
        public const string ROOT_FOLDER_NAME = "EtiquettePluginVersionControl";

        private const string LOGS_FOLDER_NAME = "logs";
        private const string TEMP_FOLDER_NAME = "temp";

        /// <summary>
        /// Fallback install locations, checked in this order after any configured path.
        /// </summary>
        private static readonly List<string> PLUGIN_FOLDER_PATH_LIST = new List<string>
        {
            "C:/Program Files/iiko/iikoRMS/Front.Net/Plugins",
            "C:/Program Files (x86)/iiko/iikoRMS/Front.Net/Plugins"
        };

        public static string ServiceConfigFilePath => Path.Combine(RootFolderPath, CONFIG_FILE_NAME);
        public static string ServiceLogsFolderPath => Path.Combine(RootFolderPath, LOGS_FOLDER_NAME);
        public static string RootFolderPath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), ROOT_FOLDER_NAME);
        public static string TempFolderPath => Path.Combine(RootFolderPath, TEMP_FOLDER_NAME);
        /// <summary>
        /// When no candidate folder exists, SearchIikoPluginsFolder returns null and Path.Combine
        /// throws ArgumentNullException.
        /// </summary>
        public static string PluginFolder => Path.Combine(SearchIikoPluginsFolder(), PLUGIN_FOLDER_NAME);
        public static string PluginConfigFilePath => Path.Combine(PluginFolder, CONFIG_FILE_NAME);

        public static string SearchIikoPluginsFolder()
        {
            // A null configured path is skipped because Directory.Exists(null) returns false; the
            // first existing folder wins.
            return PLUGIN_FOLDER_PATH_LIST.Prepend(ConfigStorage.PluginConfig?.IikoPluginsFolderPath).Where(path => Directory.Exists(path)).FirstOrDefault();
        }
    }
}
