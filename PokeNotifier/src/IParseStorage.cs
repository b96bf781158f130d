/*
 * Declares the data operations the app needs: refreshing, fetching, saving and deleting locations,
 * wanted Pokémon, lures and gyms, plus user login, creation and updates. Every member returns a
 * Task except GetCurrentUser, which returns the user directly.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace PokeNotifier
{
	public interface IParseStorage
	{
		Task<List<Location>> RefreshLocationDataAsync ();
		Task SaveLocationAsync (Location location);
		Task DeleteLocationAsync (Location location);
		/// <summary>
		/// Acts on all stored locations at once, unlike the per-item calls around it.
		/// </summary>
		Task DeactivateAllLocations ();

		Task<List<WantedPokemon>> RefreshWantedPokemonDataAsync ();
		Task<WantedPokemon> GetWantedPokemonAsync (string id);
		Task SaveWantedPokemonAsync (WantedPokemon pokemon);
		Task DeleteWantedPokemonAsync (WantedPokemon pokemon);

		Task<List<Lure>> RefreshLureDataAsync ();
		Task<Lure> GetLureAsync (string id);
		Task SaveLureAsync (Lure lure);

		Task<List<Gym>> RefreshGymDataAsync ();
		Task<Gym> GetGymAsync (string id);
		Task SaveGymAsync (Gym gym);

		Task<List<PokeCard>> GetAllGymsAndLuresAsync ();

		Task SaveUserAsync (User user);
		User GetCurrentUser ();
		Task LoginUserAsync (string username, string password);
		Task<bool> CreateAnonUser ();
		Task updateGoingUser (Going_User go);
		Task updateLike (Liked_Object lo);
		/// <summary>
		/// The region and the lureOnly flag are the only inputs for choosing which pins come back.
		/// </summary>
		Task<List<MapPin>> getMapPins (Pos region, bool lureOnly);
		Task UpdateUser (string name, string team);
	}
}
