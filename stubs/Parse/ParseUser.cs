// Stands in for the Parse .NET SDK's ParseUser and ParseInstallation (REST: /users, /login,
// /users/me, /installations). As on a phone, the signed-in user's session and the installation are
// kept in files of the phone's storage folder (PHONE_STORAGE), so a restart finds them.
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Parse;

public class ParseUser : ParseObject
{
    static readonly Kept<ParseUser> current = new Kept<ParseUser>("currentUser.json",
        json => json?["sessionToken"] == null ? null : (ParseUser)FromJson("_User", json));

    public ParseUser()
        : base("_User")
    {
    }

    public string Username { get => this["username"] as string; set => this["username"] = value; }

    public string Password { get => this["password"] as string; set => this["password"] = value; }

    public string Email { get => this["email"] as string; set => this["email"] = value; }

    // The signed-in user of the phone's storage folder, or null.
    public static ParseUser CurrentUser => current.Get();

    internal static string CurrentSessionToken => CurrentUser?.SessionToken;

    internal string SessionToken { get; private set; }

    internal override string Endpoint => "users";

    // A user is saved with its own session; signing up sends none.
    internal override string Session => SessionToken ?? (ObjectId == null ? null : CurrentSessionToken);

    public async Task SignUpAsync()
    {
        await SaveAsync().ConfigureAwait(false);
        current.Set(this);
    }

    public static async Task<ParseUser> LogInAsync(string username, string password)
    {
        var body = new JObject { ["username"] = username, ["password"] = password };
        var reply = await ParseClient.RequestAsync(HttpMethod.Post, "login", body, null).ConfigureAwait(false);
        return current.Set((ParseUser)FromJson("_User", reply));
    }

    public static async Task<ParseUser> BecomeAsync(string sessionToken)
    {
        var reply = await ParseClient.RequestAsync(HttpMethod.Get, "users/me", null, sessionToken).ConfigureAwait(false);
        reply["sessionToken"] = sessionToken;
        return current.Set((ParseUser)FromJson("_User", reply));
    }

    internal override void Saved()
    {
        current.Saved(this);
    }

    internal override JObject Stored()
    {
        var stored = base.Stored();
        stored["sessionToken"] = SessionToken;
        return stored;
    }

    internal override void Merge(JObject json)
    {
        SessionToken = (string)json["sessionToken"] ?? SessionToken;
        base.Merge(json);
    }
}

public class ParseInstallation : ParseObject
{
    static readonly Kept<ParseInstallation> current = new Kept<ParseInstallation>("installation.json",
        json => (ParseInstallation)FromJson("_Installation",
            json ?? new JObject { ["installationId"] = Guid.NewGuid().ToString(), ["deviceType"] = "android" }));

    internal ParseInstallation()
        : base("_Installation")
    {
    }

    public static ParseInstallation CurrentInstallation => current.Get();

    internal override string Endpoint => "installations";

    // A new row gets every field; the server finds the row by installationId, so that goes always.
    internal override JObject ToSend()
    {
        var body = ObjectId == null ? Stored() : base.ToSend();
        body.Remove("objectId");
        body["installationId"] = this["installationId"] as string;
        return body;
    }

    internal override void Saved()
    {
        current.Saved(this);
    }
}

// An object kept in a file of the phone's storage folder (PCLStorage's LocalStorage, read at each
// access), the same instance while that folder stays the same.
internal sealed class Kept<T> where T : ParseObject
{
    readonly object gate = new object();
    readonly string file;
    readonly Func<JObject, T> load;
    string folder;
    T value;

    internal Kept(string file, Func<JObject, T> load)
    {
        this.file = file;
        this.load = load;
    }

    static string Folder => PCLStorage.FileSystem.Current.LocalStorage.Path;

    string FilePath => Path.Combine(folder, "parse", file);

    internal T Get()
    {
        lock (gate)
        {
            if (Folder != folder || value == null)
            {
                folder = Folder;
                JObject json = null;
                try
                {
                    json = ParseClient.Parse(File.ReadAllText(FilePath)) as JObject;
                }
                catch (Exception e) when (e is IOException || e is JsonException)
                {
                }
                value = load(json);
                if (json == null && value != null)
                {
                    Write();
                }
            }
            return value;
        }
    }

    internal T Set(T obj)
    {
        lock (gate)
        {
            folder = Folder;
            value = obj;
            Write();
            return obj;
        }
    }

    internal void Saved(T obj)
    {
        lock (gate)
        {
            if (ReferenceEquals(obj, value) && folder == Folder)
            {
                Write();
            }
        }
    }

    void Write()
    {
        Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
        File.WriteAllText(FilePath, value.Stored().ToString());
    }
}
