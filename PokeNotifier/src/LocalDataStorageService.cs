/*
 * Keeps three lists (liked objects, users marked as going, and hidden ids) in memory and saves
 * each one as a JSON file in a "local" folder under the app's PCLStorage local storage. Each Get
 * or isAlready method reads its file from disk and replaces the matching field with what it finds.
 * Each Add, Remove or Hide method changes the field in memory and then rewrites the whole file.
 * Because the constructor leaves every list null, a list must be loaded through its Get or
 * isAlready method before it can be changed.
 */
using Newtonsoft.Json;
using PCLStorage;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace PokeNotifier
{
    public class LocalDataStorageService
    {
        /// <summary>
        /// The constructor leaves these three lists null. Each one is set by its Read...FromFile
        /// call and then shared by the Add, Remove and Serialize methods for that list.
        /// </summary>
        public List<string> idsList;
        public List<Liked_Object> likesList;
        public List<Going_User> userGoingList;
        const string localFldr = "local";
        const string IdsFileName = "ids.json";
        const string localLikesFileName = "locallikes.json";
        const string localGoingFileName = "localgoing.json";

        public LocalDataStorageService()
        {
        }

        /// <summary>
        /// Works on likesList as it is in memory, so GetLikes or isAlreadyLiked must run first.
        /// There is no duplicate check, so liking the same id twice stores two entries.
        /// </summary>
        public async Task AddLike(Liked_Object obj)
        {
            IFolder folder = await NavigateToFolder(localFldr);

            likesList.Add(obj);
            await SerializeLikes(folder);
        }
        public async Task RemoveLike(Liked_Object obj)
        {
            IFolder folder = await NavigateToFolder(localFldr);

            // If two entries share the id, SingleOrDefault throws InvalidOperationException, and
            // the file is not rewritten.
            var toRemove = likesList.SingleOrDefault(x => x.id == obj.id);

            if (toRemove != null)
                likesList.Remove(toRemove);

            // The file is rewritten even when no entry matched, which saves the list unchanged.
            await SerializeLikes(folder);
        }
        private async Task SerializeLikes(IFolder folder)
        {
            // ReplaceExisting truncates the old file, so the JSON written always holds exactly the
            // current list.
            IFile file = await folder.CreateFileAsync(localLikesFileName, CreationCollisionOption.ReplaceExisting);
            
            string serializedJson = JsonConvert.SerializeObject(likesList);

            await file.WriteAllTextAsync(serializedJson);
        }
        public async Task<List<Liked_Object>> GetLikes()
        {
            likesList = await ReadLikesFromFile();
            return likesList;
        }

        public async Task<bool> isAlreadyLiked(string id)
        {
            // Reads the file again each time, which also overwrites any in-memory likesList with
            // the saved copy.
            likesList = await ReadLikesFromFile();

            return likesList.Any(x => x.id == id);
        }
        private async Task<List<Liked_Object>> ReadLikesFromFile()
        {
            IFolder folder = await NavigateToFolder(localFldr);

            // A file that does not exist yet, for example before the first like, counts as an
            // empty list instead of an error.
            if (await folder.CheckExistsAsync(localLikesFileName) == ExistenceCheckResult.NotFound)
                return new List<Liked_Object>();

            IFile file = await folder.GetFileAsync(localLikesFileName);
            string contents = await file.ReadAllTextAsync();

            // A file that exists but has no text also gives a fresh empty list, so deserialization
            // only runs on non-empty text.
            if (string.IsNullOrEmpty(contents))
                return new List<Liked_Object>();
            else
            {
                var likes = JsonConvert.DeserializeObject<List<Liked_Object>>(contents);
                return likes;
            }
        }

        /// <summary>
        /// Same pattern as AddLike, but for userGoingList, so GetUserGoings or isAlreadyGoing must
        /// have loaded the list first.
        /// </summary>
        public async Task AddUser(Going_User obj)
        {
            IFolder folder = await NavigateToFolder(localFldr);

            userGoingList.Add(obj);
            await SerializeGoings(folder);
        }
        public async Task RemoveUser(Going_User obj)
        {
            IFolder folder = await NavigateToFolder(localFldr);

            // Matches on id alone, and two entries with the same id make SingleOrDefault throw.
            var toRemove = userGoingList.SingleOrDefault(x => x.id == obj.id);

            if (toRemove != null)
                userGoingList.Remove(toRemove);

            await SerializeGoings(folder);
        }
        private async Task SerializeGoings(IFolder folder)
        {
            IFile file = await folder.CreateFileAsync(localGoingFileName, CreationCollisionOption.ReplaceExisting);

            string serializedJson = JsonConvert.SerializeObject(userGoingList);

            await file.WriteAllTextAsync(serializedJson);
        }
        public async Task<List<Going_User>> GetUserGoings()
        {
            userGoingList = await ReadGoingsFromFile();
            return userGoingList;
        }

        public async Task<bool> isAlreadyGoing(string id)
        {
            userGoingList = await ReadGoingsFromFile();

            return userGoingList.Any(x => x.id == id);
        }
        private async Task<List<Going_User>> ReadGoingsFromFile()
        {
            IFolder folder = await NavigateToFolder(localFldr);

            if (await folder.CheckExistsAsync(localGoingFileName) == ExistenceCheckResult.NotFound)
                return new List<Going_User>();

            IFile file = await folder.GetFileAsync(localGoingFileName);
            string contents = await file.ReadAllTextAsync();

            if (string.IsNullOrEmpty(contents))
                return new List<Going_User>();
            else
            {
                var goings = JsonConvert.DeserializeObject<List<Going_User>>(contents);
                return goings;
            }
        }

        /// <summary>
        /// Needs idsList loaded by GetHiddenIds first. The id is appended without a check, so
        /// hiding the same id twice stores it twice.
        /// </summary>
        public async Task HideId(string id)
        {
            IFolder folder = await NavigateToFolder(localFldr);

            idsList.Add(id);
            await SerializeIds(folder);
        }
        private async Task SerializeIds(IFolder folder)
        {
            IFile file = await folder.CreateFileAsync(IdsFileName, CreationCollisionOption.ReplaceExisting);

            string serializedJson = JsonConvert.SerializeObject(idsList);

            await file.WriteAllTextAsync(serializedJson);
        }
        public async Task<List<string>> GetHiddenIds()
        {
            idsList = await ReadIdsFromFile();
            return idsList;
        }
        private async Task<List<string>> ReadIdsFromFile()
        {
            IFolder folder = await NavigateToFolder(localFldr);

            // Falls back to an empty list when the file is missing, the same way the likes and
            // goings readers do.
            if (await folder.CheckExistsAsync(IdsFileName) == ExistenceCheckResult.NotFound)
                return new List<string>();

            IFile file = await folder.GetFileAsync(IdsFileName);
            string contents = await file.ReadAllTextAsync();

            if (string.IsNullOrEmpty(contents))
                return new List<string>();
            else
            {
                var ids = JsonConvert.DeserializeObject<List<string>>(contents);
                return ids;
            }
        }

        private static async Task<IFolder> NavigateToFolder(string targetFolder)
        {
            IFolder rootFolder = FileSystem.Current.LocalStorage;
            // OpenIfExists creates the folder the first time it is needed and just opens it on
            // later calls, so no separate setup step is required.
            IFolder folder = await rootFolder.CreateFolderAsync(targetFolder, CreationCollisionOption.OpenIfExists);
            return folder;
        }
    }
}
