using System;
using Newtonsoft.Json;

namespace PokeNotifier
{
    /// <summary>
    /// One Pokédex entry; tracked ones have the id of the player's stored row.
    /// </summary>
    public class WantedPokemon
    {
        public WantedPokemon()
        {
        }

        [JsonProperty(PropertyName = "id")]
        public string id { get; set; }
        [JsonProperty(PropertyName = "pokemon_id")]
        public int pokemon_id { get; set; }
        [JsonProperty(PropertyName = "name")]
        public string name { get; set; }
        [JsonProperty(PropertyName = "image")]
        public Uri image { get; set; }
        [JsonProperty(PropertyName = "tracked")]
        public bool tracked { get; set; }
    }
}
