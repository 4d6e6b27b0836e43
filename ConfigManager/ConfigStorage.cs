/*
 * Process-wide static holders for both configs, replaced by the loaders and read by SaveHelper and
 * PathHelper.
 */
using ConfigManager.Models;

namespace ConfigManager
{
    public static class ConfigStorage
    {
        public static EtiquetteConfig EtiquetteConfig = new EtiquetteConfig();

        public static PluginConfig PluginConfig = new PluginConfig();
    }
}
