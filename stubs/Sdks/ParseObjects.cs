// Stand-in for the Parse Unity SDK (not the real SDK): ParseObject, ParseUser, ParseCloud, ParseFacebookUtils
// and ParseException, over the objects of ParseStore. Tasks complete in the background, as the SDK's do.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

namespace Parse
{
    public class ParseException : Exception
    {
        internal ParseException(string message) : base(message) { }
    }

    public class ParseObject
    {
        private readonly Dictionary<string, object> fields = new Dictionary<string, object>();
        private bool dirty;

        internal ParseObject(string className)
        {
            ClassName = className;
        }

        private string ClassName { get; set; }
        public string ObjectId { get; private set; }
        public DateTime? UpdatedAt { get; private set; }

        public object this[string key]
        {
            get { lock (fields) return fields[key]; }
            set
            {
                lock (fields)
                {
                    if (fields.TryGetValue(key, out object old) && ParseStore.ValuesEqual(old, value))
                        return;
                    fields[key] = value;
                    dirty = true;
                }
            }
        }

        public bool ContainsKey(string key)
        {
            lock (fields) return fields.ContainsKey(key);
        }

        public ICollection<string> Keys
        {
            get { lock (fields) return fields.Keys.ToList(); }
        }

        public bool IsDirty
        {
            get { lock (fields) return dirty; }
        }

        public Task SaveAsync()
        {
            return Task.Run(() =>
            {
                Dictionary<string, object> snapshot;
                lock (fields)
                {
                    snapshot = fields.ToDictionary(f => f.Key, f => ParseStore.Normalize(f.Value));
                    dirty = false;
                }
                lock (ParseStore.Sync)
                {
                    StoredObject stored = ObjectId == null ? null : ParseStore.Find(ClassName, ObjectId);
                    if (stored == null)
                    {
                        stored = new StoredObject { ObjectId = ObjectId ?? ParseStore.NewId(10) };
                        ParseStore.Objects(ClassName).Add(stored);
                    }
                    foreach (KeyValuePair<string, object> f in snapshot)
                        stored.Fields[f.Key] = f.Value;
                    stored.UpdatedAt = DateTime.UtcNow;
                    ObjectId = stored.ObjectId;
                    UpdatedAt = stored.UpdatedAt;
                    ParseStore.Persist();
                }
            });
        }

        public static ParseQuery<ParseObject> GetQuery(string className)
        {
            return new ParseQuery<ParseObject>(className);
        }

        /// <summary>A new object with a copy of a stored object's fields (ParseUser for class _User).</summary>
        internal static ParseObject FromStore(string className, StoredObject stored)
        {
            ParseObject o = className == ParseUser.UserClass ? new ParseUser() : new ParseObject(className);
            o.ObjectId = stored.ObjectId;
            o.UpdatedAt = stored.UpdatedAt;
            foreach (KeyValuePair<string, object> f in stored.Fields)
                if (f.Key != "password")
                    o.fields[f.Key] = ParseStore.Normalize(f.Value);
            return o;
        }
    }

    public class ParseUser : ParseObject
    {
        internal const string UserClass = "_User";

        internal ParseUser() : base(UserClass) { }

        public string Username
        {
            get { return ContainsKey("username") ? this["username"] as string : null; }
        }

        public static ParseUser CurrentUser
        {
            get
            {
                lock (ParseStore.Sync)
                {
                    ParseStore.Objects(UserClass);
                    string id = ParseStore.CurrentUserId;
                    if (id == null)
                        return null;
                    if (ParseStore.CurrentUserInstance == null || ParseStore.CurrentUserInstance.ObjectId != id)
                    {
                        StoredObject stored = ParseStore.Find(UserClass, id);
                        ParseStore.CurrentUserInstance = stored == null ? null : (ParseUser)FromStore(UserClass, stored);
                    }
                    return ParseStore.CurrentUserInstance;
                }
            }
        }

        public static ParseQuery<ParseUser> Query
        {
            get { return new ParseQuery<ParseUser>(); }
        }

        public static Task<ParseUser> LogInAsync(string username, string password)
        {
            return Task.Run(() =>
            {
                lock (ParseStore.Sync)
                {
                    StoredObject stored = ParseStore.Objects(UserClass).Find(o =>
                        o.Fields.TryGetValue("username", out object u) && ParseStore.ValuesEqual(u, username)
                        && o.Fields.TryGetValue("password", out object p) && ParseStore.ValuesEqual(p, password));
                    if (stored == null)
                        throw new ParseException("invalid login parameters");
                    return BecomeCurrent(stored);
                }
            });
        }

        public static void LogOut()
        {
            lock (ParseStore.Sync)
            {
                ParseStore.Objects(UserClass);
                ParseStore.CurrentUserId = null;
                ParseStore.CurrentUserInstance = null;
                ParseStore.Persist();
            }
        }

        /// <summary>Makes a stored user the current one and persists that (caller holds ParseStore.Sync).</summary>
        internal static ParseUser BecomeCurrent(StoredObject stored)
        {
            var user = (ParseUser)FromStore(UserClass, stored);
            ParseStore.CurrentUserId = stored.ObjectId;
            ParseStore.CurrentUserInstance = user;
            ParseStore.Persist();
            return user;
        }
    }

    public static class ParseFacebookUtils
    {
        /// <summary>
        /// The access token and expiration are ignored here, and a non-numeric userId fails. The
        /// user is found or created through a facebookId field that this stub sets itself. The SDK
        /// instead links the user to Facebook through its auth data, which the server checks.
        /// </summary>
        public static Task<ParseUser> LogInAsync(string userId, string accessToken, DateTime expiration)
        {
            return Task.Run(() =>
            {
                if (!long.TryParse(userId, NumberStyles.Integer, CultureInfo.InvariantCulture, out long facebookId))
                    throw new ParseException("invalid facebook id: " + userId);
                lock (ParseStore.Sync)
                {
                    List<StoredObject> users = ParseStore.Objects(ParseUser.UserClass);
                    StoredObject stored = users.Find(o =>
                        o.Fields.TryGetValue("facebookId", out object f) && ParseStore.ValuesEqual(f, facebookId));
                    if (stored == null)
                    {
                        stored = new StoredObject { ObjectId = ParseStore.NewId(10), UpdatedAt = DateTime.UtcNow };
                        stored.Fields["username"] = ParseStore.NewId(25);
                        stored.Fields["facebookId"] = facebookId;
                        users.Add(stored);
                    }
                    return ParseUser.BecomeCurrent(stored);
                }
            });
        }
    }

    public static class ParseCloud
    {
        /// <summary>
        /// Unlike the SDK, which runs the named Cloud Code function on the server, this stub
        /// answers only "getUsers". Any other name fails with a ParseException. It returns the
        /// stored users ordered by score, highest first, after applying "skip" and "limit" (default
        /// 0 and 100).
        /// </summary>
        public static Task<T> CallFunctionAsync<T>(string name, IDictionary<string, object> parameters)
        {
            return Task.Run(() =>
            {
                if (name != "getUsers")
                    throw new ParseException("function not found: " + name);
                int skip = Parameter(parameters, "skip", 0);
                int limit = Parameter(parameters, "limit", 100);
                List<object> users = ParseUser.Query.OrderByDescending("score").Skip(skip).Limit(limit)
                    .Find().Cast<object>().ToList();
                return (T)(object)users;
            });
        }

        private static int Parameter(IDictionary<string, object> parameters, string key, int byDefault)
        {
            if (parameters == null || !parameters.TryGetValue(key, out object value) || value == null)
                return byDefault;
            return Convert.ToInt32(value, CultureInfo.InvariantCulture);
        }
    }
}
