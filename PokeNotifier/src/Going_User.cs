/*
 * JSON record linking a user to a gym or a lure they are going to, with the keys id, user, gym and
 * lure.
 */
using Newtonsoft.Json;
using PokeNotifier;
namespace PokeNotifier
{
    public class Going_User
    {
        public Going_User()
        {
        }
        [JsonProperty(PropertyName = "id")]
        public string id { get; set; }
        [JsonProperty(PropertyName = "user")]
        public User user { get; set; }
        [JsonProperty(PropertyName = "gym")]
        public Gym gym { get; set; }
        [JsonProperty(PropertyName = "lure")]
        public Lure lure { get; set; }


    }
}
