/*
 * A user account that Json.NET maps to lowercase JSON keys; team is the value RegisterXaml passes
 * to Constants.setGym.
 */
using Newtonsoft.Json;

namespace PokeNotifier
{
    public class User
    {

        public User()
        {
        }

        /// <summary>
        /// The property ID reads and writes the JSON key "id".
        /// </summary>
        [JsonProperty(PropertyName = "id")]
        public string ID { get; set; }
        [JsonProperty(PropertyName = "username")]
        public string username { get; set; }
        [JsonProperty(PropertyName = "team")]
        public string team { get; set; }
        [JsonProperty(PropertyName = "email")]
        public string email { get; set; }
        [JsonProperty(PropertyName = "password")]
        public string password { get; set; }
        [JsonProperty(PropertyName = "points")]
        public int points { get; set; }
    }
}
