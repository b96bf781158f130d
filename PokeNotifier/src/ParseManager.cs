/*
 * Routes the app's data calls to two back ends: remote data (wanted Pokémon, users, locations,
 * lures, gyms, map pins) goes to an injected IParseStorage, while device-local data (hidden ids,
 * likes, goings) goes to a LocalDataStorageService. Each method adds no logic and only forwards
 * its arguments and result. Since the class keeps no state of its own beyond the two stores, the
 * order of calls is up to the stores.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;

namespace PokeNotifier
{
	public class ParseManager
	{
		/// <summary>
		/// Supplied by the caller, so the remote back end can be swapped without changing this
		/// class.
		/// </summary>
		private IParseStorage storage;
		private LocalDataStorageService localStorage;

		public ParseManager(IParseStorage storage)
		{
			this.storage = storage;
			// Created here rather than injected, so each ParseManager gets its own local store
			// instance.
			localStorage = new LocalDataStorageService ();
		}

		/// <summary>
		/// Not cached: every read asks the storage again through getCurrentUser.
		/// </summary>
		public User user { 
			get {
				return getCurrentUser ();
			}
		}

		/// <summary>
		/// Returns the storage task unawaited, so the caller awaits the storage work directly.
		/// </summary>
		public Task<List<WantedPokemon>> GetWantedPokemonsAsync(){
			return storage.RefreshWantedPokemonDataAsync ();
		}

		public Task SaveWantedPokemon(WantedPokemon pokemon)
		{
			return storage.SaveWantedPokemonAsync(pokemon);
		}

		public Task DeleteWantedPokemonAsync(WantedPokemon pokemon)
		{
			return storage.DeleteWantedPokemonAsync(pokemon);
		}

		public User getCurrentUser()
		{
			return storage.GetCurrentUser();
		}

		public Task<bool> CreateAnonUser()
		{
			return storage.CreateAnonUser();
		}

		public Task SaveUserAsync(User user)
		{
			return storage.SaveUserAsync(user);
		}

		public Task UpdateUserAsync(string name, string team)
		{
			return storage.UpdateUser(name, team);
		}

		public Task LoginUserAsync(string user, string password)
		{
			return storage.LoginUserAsync(user, password);
		}

		public Task updateGoingUser(Going_User go)
		{
			return storage.updateGoingUser(go);
		}

		public Task updateLike(Liked_Object lo)
		{
			return storage.updateLike(lo);
		}

		public Task<List<Location>> GetAllLocationsAsync()
		{
			return storage.RefreshLocationDataAsync();
		}

		public Task SaveLocationAsync(Location location)
		{
			return storage.SaveLocationAsync(location);
		}

		public Task DeleteLocationAsync(Location location)
		{
			return storage.DeleteLocationAsync(location);
		}

		public Task DeactivateAllLocations()
		{
			return storage.DeactivateAllLocations();
		}

		public Task<Lure> GetPokeLureAsync(string id)
		{
			return storage.GetLureAsync(id);
		}

		public Task<List<Lure>> GetAllPokeLureAsync()
		{
			return storage.RefreshLureDataAsync();
		}

		public Task SaveLureAsync(Lure pokelure)
		{
			return storage.SaveLureAsync(pokelure);
		}

		public Task<Gym> GetGymAsync(string id)
		{
			return storage.GetGymAsync(id);
		}

		public Task<List<Gym>> GetAllGymsAsync()
		{
			return storage.RefreshGymDataAsync();
		}

		public Task SaveGymAsync(Gym gym)
		{
			return storage.SaveGymAsync(gym);
		}

		/// <summary>
		/// One storage call yields gyms and lures together as a single list of PokeCard.
		/// </summary>
		public Task<List<PokeCard>> RefreshGymsAndLuresDataAsync()
		{
			return storage.GetAllGymsAndLuresAsync ();
		}

		/// <summary>
		/// The local-store methods from here down await inside an async wrapper instead of passing
		/// the task through.
		/// </summary>
		public async Task<List<string>> GetHiddenIds(){
			return await localStorage.GetHiddenIds ();
		}

		public async Task HideId(string id){
			await localStorage.HideId (id);
		}

		public async Task<List<Liked_Object>> GetLikes(){
			return await localStorage.GetLikes ();
		}

		public async Task AddLocalLike(Liked_Object lo){
			await localStorage.AddLike (lo);
		}

		public async Task RemoveLocalLike(Liked_Object lo){
			await localStorage.RemoveLike (lo);
		}

		/// <summary>
		/// Lookup is by id alone, so the caller needs no Liked_Object to ask.
		/// </summary>
		public async Task<bool> isAlreadyLiked(string id){
			return await localStorage.isAlreadyLiked (id);
		}

		public async Task<List<Going_User>> GetUserGoings()
		{
			return await localStorage.GetUserGoings ();
		}
		
		public async Task AddLocalGoingUser(Going_User go){
			await localStorage.AddUser (go);
		}
		
		public async Task RemoveLocalGoingUser(Going_User go){
			await localStorage.RemoveUser (go);
		}
		
		public async Task<bool> isAlreadyGoing(string id){
			return await localStorage.isAlreadyGoing (id);
		}

		/// <summary>
		/// The region and the lureOnly flag reach the storage unchanged, so any filtering happens
		/// there.
		/// </summary>
		public async Task<List<MapPin>> getMapPins(Pos region, bool lureOnly)
		{
			return await storage.getMapPins(region, lureOnly);
		}

	}
}
