/*
 * Holds a user record read from or written to JSON by Newtonsoft.Json, with each JsonProperty
 * attribute pinning the JSON field name to the property's own name.
 */
using Newtonsoft.Json;

namespace PokeNotifier
{
	public class AnonUser 
	{
		public AnonUser ()
		{

		}
		[JsonProperty(PropertyName = "objectId")]
		public string objectId { get; set; }

		[JsonProperty(PropertyName = "createdAt")]
		public string createdAt { get; set; }

		[JsonProperty(PropertyName = "username")]
		public string username { get; set; }

		[JsonProperty(PropertyName = "sessionToken")]
		public string sessionToken { get; set; }

		[JsonProperty(PropertyName = "authData")]
		public string authData { get; set; }
	}
}
