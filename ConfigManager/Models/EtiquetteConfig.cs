/*
 * JSON shape of the Etiquette connection settings; the attribute names are the keys used in both
 * config files.
 */
using Newtonsoft.Json;

namespace ConfigManager.Models
{
    public class EtiquetteConfig
    {
        [JsonProperty("etiquette_token")]
        public string Token { get; set; }

        [JsonProperty("etiquette_server")]
        public string Server { get; set; }

        [JsonProperty("machine_server")]
        public string MachineToken { get; set; }
    }
}
