// Stands in for the Parse .NET SDK's ParseObject and ParseQuery<T>: rows of Parse Server classes
// read and written through its REST API (/classes/...), queries sent as REST "where" clauses.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Parse;

public class ParseObject
{
    static readonly string[] metaKeys = { "__type", "className", "objectId", "createdAt", "updatedAt", "sessionToken" };
    readonly Dictionary<string, object> fields = new Dictionary<string, object>();
    readonly HashSet<string> changed = new HashSet<string>();

    public ParseObject(string className)
    {
        ClassName = className;
    }

    internal string ClassName { get; }

    public string ObjectId { get; set; }

    // A field's value; null when the object has no such field.
    public object this[string key]
    {
        get
        {
            lock (fields)
            {
                return fields.TryGetValue(key, out object value) ? value : null;
            }
        }
        set
        {
            lock (fields)
            {
                fields[key] = value;
                changed.Add(key);
            }
        }
    }

    internal virtual string Endpoint => "classes/" + ClassName;

    internal virtual string Session => ParseUser.CurrentSessionToken;

    public static ParseQuery<ParseObject> GetQuery(string className)
    {
        return new ParseQuery<ParseObject>(className, new JObject(), null, null);
    }

    internal static ParseObject FromJson(string className, JObject json)
    {
        var obj = className == "_User" ? new ParseUser() : className == "_Installation" ? new ParseInstallation() : new ParseObject(className);
        obj.Merge(json);
        return obj;
    }

    // Creates the row (POST) when ObjectId is not set, else updates it (PUT): sends the fields set.
    public async Task SaveAsync()
    {
        JObject body = ToSend();
        JObject reply;
        try
        {
            reply = await (ObjectId == null ? Call(HttpMethod.Post, Endpoint, body) : Call(HttpMethod.Put, Row, body)).ConfigureAwait(false);
        }
        catch (ParseException e) when (e.Code == 101 && this is ParseInstallation)
        {
            // The installation's row is gone from the server: this phone's installation makes it again.
            ObjectId = null;
            body = ToSend();
            reply = await Call(HttpMethod.Post, Endpoint, body).ConfigureAwait(false);
        }
        lock (fields)
        {
            changed.ExceptWith(body.Properties().Select(p => p.Name));
            fields.Remove("password");
        }
        Merge(reply);
        Saved();
    }

    public async Task DeleteAsync()
    {
        await Call(HttpMethod.Delete, Row).ConfigureAwait(false);
    }

    // Fields set and not saved yet are kept.
    public async Task FetchAsync()
    {
        Merge(await Call(HttpMethod.Get, Row).ConfigureAwait(false));
        Saved();
    }

    string Row => Endpoint + "/" + ObjectId;

    Task<JObject> Call(HttpMethod method, string path, JObject body = null)
    {
        return ParseClient.RequestAsync(method, path, body, Session);
    }

    internal virtual JObject ToSend()
    {
        lock (fields)
        {
            return new JObject(changed.Select(key => new JProperty(key, ParseClient.Encode(fields[key]))));
        }
    }

    // What the phone keeps of the object: all its fields and its objectId.
    internal virtual JObject Stored()
    {
        lock (fields)
        {
            return new JObject(fields.Select(f => new JProperty(f.Key, ParseClient.Encode(f.Value)))) { ["objectId"] = ObjectId };
        }
    }

    internal virtual void Saved()
    {
    }

    // Takes in what the server answered: objectId and the fields not set here since.
    internal virtual void Merge(JObject json)
    {
        ObjectId = (string)json["objectId"] ?? ObjectId;
        lock (fields)
        {
            foreach (var property in json.Properties().Where(p => !metaKeys.Contains(p.Name) && !changed.Contains(p.Name)))
            {
                fields[property.Name] = ParseClient.Decode(property.Value);
            }
        }
    }
}

public class ParseQuery<T> where T : ParseObject
{
    readonly string className, order, include;
    readonly JObject where;

    internal ParseQuery(string className, JObject where, string order, string include)
    {
        this.className = className;
        this.where = where;
        this.order = order;
        this.include = include;
    }

    ParseQuery<T> Where(string key, Action<JObject, JObject> set)
    {
        var copy = (JObject)where.DeepClone();
        var condition = copy[key] as JObject;
        if (condition == null || condition["__type"] != null)
        {
            condition = new JObject();
        }
        set(copy, condition);
        return new ParseQuery<T>(className, copy, order, include);
    }

    public ParseQuery<T> WhereEqualTo(string key, object value)
    {
        return Where(key, (w, c) => w[key] = ParseClient.Encode(value));
    }

    public ParseQuery<T> WhereGreaterThan(string key, object value)
    {
        return Where(key, (w, c) => w[key] = new JObject(c) { ["$gt"] = ParseClient.Encode(value) });
    }

    public ParseQuery<T> WhereWithinDistance(string key, ParseGeoPoint point, ParseGeoDistance maxDistance)
    {
        // Parse Server on PostgreSQL ignores $maxDistanceInKilometers and reads $maxDistance (radians).
        return Where(key, (w, c) => w[key] = new JObject(c)
        {
            ["$nearSphere"] = ParseClient.Encode(point),
            ["$maxDistanceInKilometers"] = maxDistance.Kilometers,
            ["$maxDistance"] = maxDistance.Kilometers / 6371.0
        });
    }

    public ParseQuery<T> OrderBy(string key)
    {
        return new ParseQuery<T>(className, where, key, include);
    }

    public ParseQuery<T> Include(string key)
    {
        return new ParseQuery<T>(className, where, order, include == null ? key : include + "," + key);
    }

    // Order and includes are this query's.
    public ParseQuery<T> Or(ParseQuery<T> other)
    {
        var either = new JObject { ["$or"] = new JArray(where.DeepClone(), other.where.DeepClone()) };
        return new ParseQuery<T>(className, either, order, include);
    }

    public async Task<IEnumerable<T>> FindAsync()
    {
        return await RunAsync(null).ConfigureAwait(false);
    }

    public async Task<T> FirstAsync()
    {
        var results = await RunAsync("1").ConfigureAwait(false);
        return results.FirstOrDefault() ?? throw new ParseException(101, "No results matched the query.");
    }

    async Task<List<T>> RunAsync(string limit)
    {
        var parameters = new[] { ("where", where.ToString(Formatting.None)), ("order", order), ("include", include), ("limit", limit) };
        string query = string.Join("&", parameters.Where(p => p.Item2 != null).Select(p => p.Item1 + "=" + Uri.EscapeDataString(p.Item2)));
        var reply = await ParseClient.RequestAsync(HttpMethod.Get, "classes/" + className + "?" + query, null, ParseUser.CurrentSessionToken)
            .ConfigureAwait(false);
        return reply["results"].Select(row => (T)ParseObject.FromJson(className, (JObject)row)).ToList();
    }
}
