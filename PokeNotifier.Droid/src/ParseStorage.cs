/*
 * Reads and writes the app's wanted Pokémon, users, locations, lures and gyms on the Parse
 * backend, and makes two direct REST calls through RestSharp. Each ToParse… helper builds a
 * ParseObject from a model and stamps the current user. It sets ObjectId only when the model's id
 * is not empty, so a save updates that row instead of inserting a new one. Each FromParse… helper
 * reads a fetched object back into a model. The list queries depend on ParseUser.CurrentUser, so a
 * user must be logged in, signed up or anonymously created first. Lure and gym searches also read
 * the active location from Helpers.Settings.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;
using FormsPlugin.Iconize;
using RestSharp;
using Parse;

namespace PokeNotifier.Droid
{
	public class ParseStorage : IParseStorage
	{
		/// <summary>
		/// One shared instance is created when the type loads; the constructor is protected, so
		/// callers reach it through Default.
		/// </summary>
		static ParseStorage serviceInstance = new ParseStorage();
		public static ParseStorage Default { get { return serviceInstance; } }

		/// <summary>
		/// Starts refreshing a cached user's data without awaiting it, so code reading CurrentUser
		/// right after construction may still see the cached values.
		/// </summary>
		protected ParseStorage(){
			ParseFacebookUtils.Initialize ("YOUR_FACEBOOK_APP_ID");
			if (ParseUser.CurrentUser != null) {
				ParseUser.CurrentUser.FetchAsync ();
			}
		}

		// WANTED POKEMON //

		ParseObject ToParseWantedPokemonObject(WantedPokemon pokemon){
			ParseObject parsePokemon = new ParseObject ("WantedPokemon");
			// An empty id means the Pokémon has no row yet, so SaveAsync inserts one; a non-empty
			// id makes SaveAsync update and DeleteAsync target that row.
			if (pokemon.id != String.Empty) {  parsePokemon.ObjectId = pokemon.id; }
			parsePokemon ["pokemon_id"] = pokemon.pokemon_id;
			parsePokemon ["user"] = ParseUser.CurrentUser;
			return parsePokemon;
		}

		static WantedPokemon FromParseWantedPokemonObject(ParseObject po){
			WantedPokemon pokemon = new WantedPokemon{ id = po.ObjectId, pokemon_id = Convert.ToUInt16(po["pokemon_id"]) };
			return pokemon;
		}

		public async Task<List<WantedPokemon>> RefreshWantedPokemonDataAsync(){
			// Only the current user's tracked rows come back; their order does not shape the
			// result, which is rebuilt below in number order.
			var query = ParseObject.GetQuery ("WantedPokemon").OrderBy ("pokemon_id").WhereEqualTo ("user", ParseUser.CurrentUser);
			var results = await query.FindAsync ();

			List<WantedPokemon> savedPokemon = new List<WantedPokemon> ();

			foreach (var p in results) { savedPokemon.Add (ParseStorage.FromParseWantedPokemonObject (p)); }

			List<WantedPokemon> pokedex = new List<WantedPokemon>();
			var pokeImageUrl = "http://assets.pokemon.com/assets/cms2/img/pokedex/detail/";

			// Add all pokemon and add wanted ones found from server
			for (int i = 1; i <= 151; i += 1){ 
				// The number is zero-padded to three digits for the file name, e.g. i = 7 gives
				// 007.png and i = 151 gives 151.png.
				var imgUrl = new Uri(pokeImageUrl + i.ToString ("D3") + ".png");

				// Constants.AllPokemons is zero-based, so entry i-1 holds the name for number i
				// and the array needs at least 151 entries.
				WantedPokemon p = new WantedPokemon { name = Constants.AllPokemons [i-1], image = imgUrl, pokemon_id = i };

				// A saved row with the same pokemon_id marks this entry tracked and gives it that
				// row's id; if two rows match, the later one's id wins.
				foreach (var pokemon in savedPokemon) {
					if (pokemon.pokemon_id == p.pokemon_id) {
						p.id = pokemon.id;
						p.tracked = true;
					}
				}
				pokedex.Add(p);
			}
			// The list always holds 151 entries, tracked or not, ordered from 1 to 151.
			return pokedex;
		}

		public async Task<WantedPokemon> GetWantedPokemonAsync(string id){
			var query = ParseObject.GetQuery ("WantedPokemon").WhereEqualTo ("objectId", id);
			var results = await query.FirstAsync ();
			WantedPokemon pokemon = ParseStorage.FromParseWantedPokemonObject (results);
			return pokemon;
		}

		public async Task SaveWantedPokemonAsync (WantedPokemon pokemon)
		{
			ParseObject parsePokemon = ToParseWantedPokemonObject(pokemon);
			// ObjectId is read only after the save finishes, because a new object gets its id from
			// the server.
			await parsePokemon.SaveAsync();
			// The new row's id goes back on the Pokémon, so switching it off again deletes that row.
			pokemon.id = parsePokemon.ObjectId;
		}

		public async Task DeleteWantedPokemonAsync (WantedPokemon pokemon)
		{
			try {
				// An object carrying just the id is enough to delete the row. On failure the error
				// is only logged, the id stays set and the caller sees no exception.
				await ToParseWantedPokemonObject(pokemon).DeleteAsync();
				// Without its row the Pokémon has no id, so switching it on again saves a new row.
				pokemon.id = String.Empty;
			} catch (Exception e){
				Console.Error.WriteLine ("\t\t\t\tERROR {0}", e.Message);
			}
		}

		// USERS //

		ParseUser ToParseUserObject (User newUser)
		{
			// Every new account starts with 0 points.
			ParseUser user = new ParseUser {
				Username = newUser.username,
				Password = newUser.password,
				Email = newUser.email
			};
			user ["team"] = newUser.team;
			user ["points"] = 0;
			return user;
		}

		/// <summary>
		/// Renames the current user and sets their team, then links this device's installation to
		/// them. The user is saved first so the installation points at the saved user. A logged-in
		/// user is required.
		/// </summary>
		public async Task UpdateUser(string name, string team)
		{
			ParseUser user = ParseUser.CurrentUser;
			user.Username = name;
			user ["team"] = team;
			// A user without points starts at 0, as sign-up does; points already earned are kept.
			if (user ["points"] == null) {  user ["points"] = 0; }
			await user.SaveAsync ();

			ParseInstallation installation = ParseInstallation.CurrentInstallation;
			installation ["user"] = user;
			await installation.SaveAsync ();
		}

		public async Task<bool> CreateAnonUser()
		{
			// A fresh GUID is the anonymous id, so each call asks the server for a new anonymous
			// user.
			Guid g = Guid.NewGuid();
			string anonId = g.ToString ();

			var client = new RestClient (Constants.ParseServer + "/users");
			var anonUserRequest = new RestRequest ();
			anonUserRequest.AddHeader ("X-Parse-Application-Id", Constants.ApplicationId);
			anonUserRequest.AddHeader ("X-Parse-REST-API-Key", Constants.RestKey);
			anonUserRequest.RequestFormat = DataFormat.Json;
			anonUserRequest.Method = Method.POST;
			anonUserRequest.AddBody (new { authData = new { anonymous = new { id = anonId } } });

			var response = await client.ExecuteTaskAsync<AnonUser> (anonUserRequest);

			// Success means the response carries a session token but no authData. Anything else,
			// including a failed request with no Data, returns false without calling BecomeAsync.
			if (response.Data?.authData == null && response.Data?.sessionToken != null) {
				await ParseUser.BecomeAsync (response.Data.sessionToken);
				return true;
			} else {
				return false;
			}
		}

		/// <summary>
		/// Returns null when nobody is logged in. Through Convert, a missing team becomes an empty
		/// string and missing points become 0.
		/// </summary>
		static User ParseCurrentUser(){
			ParseUser currentUser = ParseUser.CurrentUser;
			User user = null;

			if (currentUser != null) {
				user = new User();
				user.ID = currentUser.ObjectId;
				user.team = Convert.ToString(currentUser["team"]);
				user.username = currentUser.Username;
				user.points = Convert.ToInt16(currentUser["points"]);
			}
			return user;
		}

		/// <summary>
		/// Same mapping as ParseCurrentUser but for any given user and without a null check.
		/// </summary>
		static User FromParseUser(ParseUser parseUser){
			User user = new User { 
				ID = parseUser.ObjectId, 
				team = Convert.ToString(parseUser["team"]), 
				username = parseUser.Username,
				points = Convert.ToInt16(parseUser["points"])
			};
			return user;
		}

		/// <summary>
		/// Signs up, logs in with the same credentials, then links this installation to the user
		/// with the GCM sender id for push. A failed sign-up throws, but an installation save
		/// failure is only logged.
		/// </summary>
		public async Task SaveUserAsync(User user)
		{
			await ToParseUserObject(user).SignUpAsync ();

			await LoginUserAsync (user.username, user.password);

			try {
				ParseInstallation installation = ParseInstallation.CurrentInstallation;
				installation ["user"] = ParseUser.CurrentUser;
				installation ["GCMSenderId"] = "YOUR_GCM_SENDER_ID";
				await installation.SaveAsync ();
			} catch (ParseException e) {
				Console.WriteLine (e);
			}
		}

		/// <summary>
		/// Errors are logged and swallowed, so only CurrentUser shows whether login worked.
		/// </summary>
		public async Task LoginUserAsync(string username, string password)
		{
			try {
				await ParseUser.LogInAsync (username, password);
			} catch (Exception e){
				Console.Error.WriteLine ("\t\t\t\tERROR {0}", e.Message);
			}
		}

		public User GetCurrentUser()
		{
			User user = ParseCurrentUser ();
			return user;
		}

		// LOCATION //

		ParseObject ToParseLocationObject(Location location){
			ParseObject parseLocation = new ParseObject ("Location");
			// Same id rule as the wanted Pokémon: an empty id inserts, any other id updates or
			// deletes that row.
			if (location.id != String.Empty) {  parseLocation.ObjectId = location.id; }
			parseLocation ["name"] = location.name;
			parseLocation ["user"] = ParseUser.CurrentUser;
			ParseGeoPoint coordinates = new ParseGeoPoint (location.latitude, location.longitude);
			parseLocation ["coordinates"] = coordinates;
			parseLocation ["active"] = location.active;
			return parseLocation;
		}

		/// <summary>
		/// The stored coordinates are read back, so activating a location puts its real place in
		/// the settings and saving it again keeps that place.
		/// </summary>
		static Location FromParseLocationObject(ParseObject po){
			// The cast expects every Location row to carry a geo point under coordinates.
			ParseGeoPoint p = (ParseGeoPoint)po ["coordinates"];
			Location location = new Location {
				id = po.ObjectId, 
				name = Convert.ToString (po ["name"]),
				latitude = p.Latitude,
				longitude = p.Longitude,
				active = Convert.ToBoolean (po ["active"])
			};
			return location;
		}

		public async Task<List<Location>> RefreshLocationDataAsync(){
			// Only the current user's locations come back, sorted by name.
			ParseQuery<ParseObject> query = ParseObject.GetQuery ("Location").OrderBy ("name").WhereEqualTo ("user", ParseUser.CurrentUser);
			var results = await query.FindAsync ();

			List<Location> locationData = new List<Location> ();

			foreach (var p in results) {
				locationData.Add (ParseStorage.FromParseLocationObject (p));
			}

			return locationData;
		}

		public async Task SaveLocationAsync (Location location)
		{
			await ToParseLocationObject(location).SaveAsync();
		}

		public async Task DeleteLocationAsync (Location location)
		{
			try {
				await ToParseLocationObject(location).DeleteAsync();
			} catch (Exception e){
				Console.Error.WriteLine ("\t\t\t\tERROR {0}", e.Message);
			}
		}

		/// <summary>
		/// Deactivation runs on the server as a cloud function given the user's object id; no
		/// location is saved here.
		/// </summary>
		public async Task DeactivateAllLocations ()
		{ 
			IDictionary<string, object> parameters = new Dictionary<string, object>
			{
				{ "user", ParseUser.CurrentUser.ObjectId }
			};

			await ParseCloud.CallFunctionAsync<string>("deactivateAllLocations", parameters);
		}


		// LURES && GYMS //

		ParseObject ToParseLureObject(Lure lure){
			ParseObject parseLure = new ParseObject ("Lure");
			if (lure.id != String.Empty) {  parseLure.ObjectId = lure.id; }
			// notify holds a team name or "*" for everyone, the two values RefreshLureDataAsync
			// matches.
			parseLure ["notify"] = lure.notify;
			parseLure ["user"] = ParseUser.CurrentUser;
			ParseGeoPoint p = new ParseGeoPoint (lure.latitude, lure.longitude);
			parseLure ["coordinates"] = p;
			parseLure ["exp_date"] = lure.exp_date;
			return parseLure;
		}

		static Lure FromParseLureObject(ParseObject po){
			ParseGeoPoint p = (ParseGeoPoint)po ["coordinates"];
			// The user field is a pointer; its Username and points are loaded only when the query
			// used Include("user"), as both lure queries here do.
			ParseUser user = (ParseUser)po ["user"];
			Lure lure = new Lure {
				id = po.ObjectId, 
				notify = Convert.ToString(po ["notify"]),
				exp_date = Convert.ToDateTime(po["exp_date"]),
				latitude = p.Latitude,
				longitude = p.Longitude,
				userName = user.Username,
				userID = user.ObjectId,
				points = Convert.ToInt32(user["points"])
			};
			return lure;
		}

		public async Task<List<Lure>> RefreshLureDataAsync(){
			ParseGeoPoint geoPoint = new ParseGeoPoint(Helpers.Settings.ActiveLocationLatitude, Helpers.Settings.ActiveLocationLongitude);
			// Searches reach 10 km around the active location.
			ParseGeoDistance geoDistance = ParseGeoDistance.FromKilometers(10);

			// Expiry is compared in UTC, and lures whose exp_date has passed are left out.
			DateTime now = DateTime.Now.ToUniversalTime();

			var teamQuery = ParseObject.GetQuery("Lure")
				.WhereEqualTo("notify", ParseUser.CurrentUser["team"])
				.WhereGreaterThan("exp_date", now)
				.WhereWithinDistance("coordinates", geoPoint, geoDistance);

			var everyoneQuery = ParseObject.GetQuery("Lure")
				.WhereEqualTo("notify", "*")
				.WhereGreaterThan("exp_date", now)
				.WhereWithinDistance("coordinates", geoPoint, geoDistance);

			// One equality test cannot match two notify values, so the team query and the everyone
			// query are joined with Or; Include brings in the poster for FromParseLureObject.
			var results = await teamQuery.Or(everyoneQuery).Include("user").FindAsync();

			List<Lure> lureData = new List<Lure> ();

			foreach (var p in results) {
				lureData.Add (ParseStorage.FromParseLureObject (p));
			}

			return lureData;
		}

		public async Task SaveLureAsync (Lure lure)
		{
			await ToParseLureObject(lure).SaveAsync();
		}

		public async Task<Lure> GetLureAsync(string id){
			var query = ParseObject.GetQuery ("Lure").WhereEqualTo ("objectId", id).Include ("user");
			return ParseStorage.FromParseLureObject (await query.FirstAsync ());
		}

		ParseObject ToParseGymObject(Gym gym){
			ParseGeoPoint p = new ParseGeoPoint (gym.latitude, gym.longitude);
			ParseObject parseGym = new ParseObject ("Gym");
			// Same id rule as the other objects: an empty id inserts, any other id updates that
			// row.
			if (gym.id != String.Empty) {  parseGym.ObjectId = gym.id; }
			parseGym ["date"] = gym.date;
			parseGym ["user"] = ParseUser.CurrentUser;
			parseGym ["coordinates"] = p;
			// A gym is always stored under the poster's team, which is what RefreshGymDataAsync
			// filters on.
			parseGym ["team"] = ParseUser.CurrentUser ["team"];
			parseGym ["gym_level"] = gym.gym_level;
			// users_going is set to 1 on every save of this object.
			parseGym ["users_going"] = 1;
			return parseGym;
		}

		static Gym FromParseGymObject(ParseObject po){
			ParseGeoPoint p = (ParseGeoPoint)po ["coordinates"];
			// As with lures, the user's name and points are present only because the gym queries
			// include the user.
			ParseUser user = (ParseUser)po ["user"];
			Gym gym = new Gym {
				id = po.ObjectId, 
				date = Convert.ToDateTime(po ["date"]),
				team = Convert.ToString(po ["team"]),
				gym_level = Convert.ToUInt16(po ["gym_level"]),
				users_going = Convert.ToUInt16(po["users_going"]),
				latitude = p.Latitude,
				longitude = p.Longitude,
				userName = user.Username,
				userID = user.ObjectId,
				points = Convert.ToInt32(user["points"])
			};
			return gym;
		}

		public async Task<List<Gym>> RefreshGymDataAsync(){
			ParseGeoPoint geoPoint = new ParseGeoPoint(Helpers.Settings.ActiveLocationLatitude, Helpers.Settings.ActiveLocationLongitude);
			ParseGeoDistance geoDistance = ParseGeoDistance.FromKilometers(10);

			DateTime now = DateTime.Now.ToUniversalTime();

			// Only gyms of the current user's team within 10 km whose date is still ahead, soonest
			// first.
			var query = ParseObject.GetQuery ("Gym").OrderBy("date")
				.WhereEqualTo("team", ParseUser.CurrentUser["team"])
				.WhereWithinDistance ("coordinates", geoPoint, geoDistance)
				.WhereGreaterThan("date", now);

			var results = await query.Include("user").FindAsync();

			List<Gym> gymData = new List<Gym> ();

			foreach (var p in results) {
				gymData.Add (ParseStorage.FromParseGymObject (p));
			}

			return gymData;
		}

		public async Task<Gym> GetGymAsync(string id){
			var query = ParseObject.GetQuery ("Gym").WhereEqualTo ("objectId", id).Include ("user");
			return ParseStorage.FromParseGymObject (await query.FirstAsync ());
		}

		public async Task SaveGymAsync(Gym gym){
			await ToParseGymObject(gym).SaveAsync();
		}

		/// <summary>
		/// The user and the gym or lure are stored as plain id strings, not pointers; if both are
		/// set, both are stored.
		/// </summary>
		ParseObject ToLikedObjectObject(Liked_Object lob){
			ParseObject parseLike = new ParseObject ("Liked_Object");
			string userID = ParseUser.CurrentUser.ObjectId;
			parseLike ["user"] = userID;

			if (lob.gym != null) {
				parseLike ["gym"] = lob.gym.id;
			}

			if (lob.lure != null) {
				parseLike ["lure"] = lob.lure.id;
			}
			return parseLike;
		}

		/// <summary>
		/// Any save failure is ignored, so callers cannot tell whether the like was stored.
		/// </summary>
		public async Task updateLike(Liked_Object lo){
			try {
				await ToLikedObjectObject (lo).SaveAsync ();
			} catch {

			}
		}

		ParseObject ToGoingUserObject(Going_User going){
			ParseObject parseGoing = new ParseObject ("Going_User");
			string userID = ParseUser.CurrentUser.ObjectId;
			parseGoing ["user"] = userID;

			if (going.gym != null) {
				parseGoing ["gym"] = going.gym.id;
			}

			if (going.lure != null) {
				parseGoing ["lure"] = going.lure.id;
			}
			return parseGoing;
		}

		/// <summary>
		/// As with likes, any save failure is ignored.
		/// </summary>
		public async Task updateGoingUser(Going_User going){
			try {
				await ToGoingUserObject (going).SaveAsync ();
			} catch {

			}
		}

		/// <summary>
		/// Asks the map service for pins near the given position, optionally lures only. It returns
		/// whatever RestSharp deserialized, without checking the response status.
		/// </summary>
		public async Task<List<MapPin>> getMapPins(Pos region, bool lureOnly){
			var client = new RestClient (Constants.MapService);

			var request = new RestRequest ();
			request.Method = Method.GET;
			request.AddParameter ("lureOnly", lureOnly);
			request.AddParameter ("lat", region.latitude);
			request.AddParameter ("lng", region.longitude);

			var response = await client.ExecuteTaskAsync<List<MapPin>> (request);
			return response.Data;
		}

		/// <summary>
		/// Runs the gym query and then the lure query one after the other, so both inherit the
		/// active location and team rules. Each result becomes a card, and the mixed list is sorted
		/// by DueDate ascending. For example, a lure due at 14:00 comes before a gym dated 15:00.
		/// </summary>
		public async Task<List<PokeCard>> GetAllGymsAndLuresAsync()
		{
			List<INotification> notifications = new List<INotification>();

			List<Gym> gyms = await RefreshGymDataAsync();
			notifications.AddRange (gyms);

			List<Lure> lures = await RefreshLureDataAsync();
			notifications.AddRange (lures);

			List<PokeCard> cards = new List<PokeCard> ();
			foreach (var x in notifications) {
				cards.Add(x.makePokeCard ());
			}
			cards.Sort((x, y) => x.DueDate.CompareTo(y.DueDate));
			return cards;
		}
	}
}
