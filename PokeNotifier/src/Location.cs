using Newtonsoft.Json;

namespace PokeNotifier
{
    /// <summary>
    /// A place of the player's; a null id marks one that is not stored yet.
    /// </summary>
    public class Location
    {
        public Location()
        {
        }

        public Location(string id)
        {
            this.id = id;
        }

        [JsonProperty(PropertyName = "id")]
        public string id { get; set; }
        [JsonProperty(PropertyName = "name")]
        public string name { get; set; }
        [JsonProperty(PropertyName = "latitude")]
        public double latitude { get; set; }
        [JsonProperty(PropertyName = "longitude")]
        public double longitude { get; set; }
        [JsonProperty(PropertyName = "active")]
        public bool active { get; set; }
    }
}
