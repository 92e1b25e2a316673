// Stand-in for the Parse server behind the Parse Unity SDK (not the real SDK or server): the objects the
// stand-in SDK reads and writes, kept in memory and, when the env var PARSE_STORE names a file, in that file
// (read at first use, written after each save, login and logout). File format (System.Text.Json):
//
// { "currentUser": "<objectId or null>",
//   "classes": {
//     "_User": [ { "objectId": "u1", "username": "a", "password": "a", "score": 120, "country": "us", "name": "Ann",
//                  "facebookId": 1001, "fbLogged": true, "updatedAt": "2026-01-01T00:00:00Z" } ],
//     "TempUserInfo": [ ... ] } }
//
// "objectId" and "updatedAt" (ISO 8601, UTC) are the object's id and last save time; every other key is a field.
// JSON numbers load as long when integral, else double; values saved by the game are kept the same way.
// "password" is only read by ParseUser.LogInAsync; objects handed to the game never carry it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace Parse
{
    internal sealed class StoredObject
    {
        public string ObjectId;
        public DateTime? UpdatedAt;
        public Dictionary<string, object> Fields = new Dictionary<string, object>();
    }

    public static class ParseStore
    {
        internal static readonly object Sync = new object();
        private static bool loaded;
        private static Dictionary<string, List<StoredObject>> classes;
        internal static string CurrentUserId;
        internal static ParseUser CurrentUserInstance;

        /// <summary>Forgets the loaded data; the next use reads the PARSE_STORE file again.</summary>
        public static void Reset()
        {
            lock (Sync)
            {
                loaded = false;
                classes = null;
                CurrentUserId = null;
                CurrentUserInstance = null;
            }
        }

        /// <summary>The stored objects of a class (caller holds Sync).</summary>
        internal static List<StoredObject> Objects(string className)
        {
            Load();
            if (!classes.TryGetValue(className, out List<StoredObject> list))
            {
                list = new List<StoredObject>();
                classes[className] = list;
            }
            return list;
        }

        internal static StoredObject Find(string className, string objectId)
        {
            return Objects(className).Find(o => o.ObjectId == objectId);
        }

        internal static string NewId(int length)
        {
            return Guid.NewGuid().ToString("N").Substring(0, length);
        }

        private static void Load()
        {
            if (loaded)
                return;
            classes = new Dictionary<string, List<StoredObject>>();
            CurrentUserId = null;
            CurrentUserInstance = null;
            string path = Environment.GetEnvironmentVariable("PARSE_STORE");
            if (!string.IsNullOrEmpty(path) && File.Exists(path))
            {
                using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(path)))
                {
                    JsonElement root = doc.RootElement;
                    if (root.TryGetProperty("currentUser", out JsonElement current) && current.ValueKind == JsonValueKind.String)
                        CurrentUserId = current.GetString();
                    if (root.TryGetProperty("classes", out JsonElement cls) && cls.ValueKind == JsonValueKind.Object)
                    {
                        foreach (JsonProperty c in cls.EnumerateObject())
                        {
                            var list = new List<StoredObject>();
                            foreach (JsonElement item in c.Value.EnumerateArray())
                                list.Add(ReadObject(item));
                            classes[c.Name] = list;
                        }
                    }
                }
            }
            loaded = true;
        }

        private static StoredObject ReadObject(JsonElement item)
        {
            var o = new StoredObject();
            foreach (JsonProperty p in item.EnumerateObject())
            {
                if (p.Name == "objectId")
                    o.ObjectId = p.Value.GetString();
                else if (p.Name == "updatedAt")
                    o.UpdatedAt = p.Value.ValueKind == JsonValueKind.String
                        ? DateTime.Parse(p.Value.GetString(), CultureInfo.InvariantCulture,
                            DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal)
                        : (DateTime?)null;
                else
                    o.Fields[p.Name] = ReadValue(p.Value);
            }
            if (o.ObjectId == null)
                o.ObjectId = NewId(10);
            return o;
        }

        private static object ReadValue(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.String: return e.GetString();
                case JsonValueKind.Number: return e.TryGetInt64(out long l) ? l : Normalize(e.GetDouble());
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                case JsonValueKind.Array:
                    var list = new List<object>();
                    foreach (JsonElement x in e.EnumerateArray())
                        list.Add(ReadValue(x));
                    return list;
                case JsonValueKind.Object:
                    var dict = new Dictionary<string, object>();
                    foreach (JsonProperty p in e.EnumerateObject())
                        dict[p.Name] = ReadValue(p.Value);
                    return dict;
                default: return null;
            }
        }

        /// <summary>Writes the store to the PARSE_STORE file, if any (caller holds Sync).</summary>
        internal static void Persist()
        {
            string path = Environment.GetEnvironmentVariable("PARSE_STORE");
            if (string.IsNullOrEmpty(path))
                return;
            Load();
            string tmp = path + ".tmp";
            using (var stream = File.Create(tmp))
            using (var w = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = true }))
            {
                w.WriteStartObject();
                if (CurrentUserId == null)
                    w.WriteNull("currentUser");
                else
                    w.WriteString("currentUser", CurrentUserId);
                w.WriteStartObject("classes");
                foreach (KeyValuePair<string, List<StoredObject>> c in classes)
                {
                    w.WriteStartArray(c.Key);
                    foreach (StoredObject o in c.Value)
                    {
                        w.WriteStartObject();
                        w.WriteString("objectId", o.ObjectId);
                        foreach (KeyValuePair<string, object> f in o.Fields)
                        {
                            w.WritePropertyName(f.Key);
                            WriteValue(w, f.Value);
                        }
                        if (o.UpdatedAt.HasValue)
                            w.WriteString("updatedAt", o.UpdatedAt.Value.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffZ", CultureInfo.InvariantCulture));
                        w.WriteEndObject();
                    }
                    w.WriteEndArray();
                }
                w.WriteEndObject();
                w.WriteEndObject();
            }
            File.Move(tmp, path, true);
        }

        private static void WriteValue(Utf8JsonWriter w, object value)
        {
            value = Normalize(value);
            switch (value)
            {
                case null: w.WriteNullValue(); break;
                case string s: w.WriteStringValue(s); break;
                case bool b: w.WriteBooleanValue(b); break;
                case long l: w.WriteNumberValue(l); break;
                case double d:
                    if (double.IsFinite(d)) w.WriteNumberValue(d); else w.WriteNullValue();
                    break;
                case Dictionary<string, object> dict:
                    w.WriteStartObject();
                    foreach (KeyValuePair<string, object> p in dict)
                    {
                        w.WritePropertyName(p.Key);
                        WriteValue(w, p.Value);
                    }
                    w.WriteEndObject();
                    break;
                case List<object> list:
                    w.WriteStartArray();
                    foreach (object x in list)
                        WriteValue(w, x);
                    w.WriteEndArray();
                    break;
            }
        }

        internal static bool IsNumber(object v)
        {
            return v is sbyte || v is byte || v is short || v is ushort || v is int || v is uint || v is long || v is ulong
                || v is float || v is double || v is decimal;
        }

        private static bool IsIntegral(object v)
        {
            return v is sbyte || v is byte || v is short || v is ushort || v is int || v is uint || v is long || v is ulong;
        }

        /// <summary>
        /// A copy of a value as the store keeps it and as it reads back from the file: long (integral numbers),
        /// double, string, bool, null, List&lt;object&gt;, Dictionary&lt;string, object&gt;; anything else as its text.
        /// </summary>
        internal static object Normalize(object v)
        {
            if (v == null || v is string || v is bool)
                return v;
            if (IsIntegral(v))
                return Convert.ToInt64(v, CultureInfo.InvariantCulture);
            if (IsNumber(v))
            {
                double d = Convert.ToDouble(v, CultureInfo.InvariantCulture);
                return d == Math.Floor(d) && Math.Abs(d) < 9e18 ? (object)(long)d : d;
            }
            if (v is IDictionary dict)
            {
                var copy = new Dictionary<string, object>();
                foreach (DictionaryEntry e in dict)
                    copy[Convert.ToString(e.Key, CultureInfo.InvariantCulture)] = Normalize(e.Value);
                return copy;
            }
            if (v is IEnumerable items)
            {
                var copy = new List<object>();
                foreach (object x in items)
                    copy.Add(Normalize(x));
                return copy;
            }
            return Convert.ToString(v, CultureInfo.InvariantCulture);
        }

        /// <summary>Equality as the server sees it: numbers by value whatever their type, strings ordinally.</summary>
        internal static bool ValuesEqual(object a, object b)
        {
            if (IsNumber(a) && IsNumber(b))
                return CompareValues(a, b) == 0;
            if (a is string sa && b is string sb)
                return string.Equals(sa, sb, StringComparison.Ordinal);
            return Equals(a, b);
        }

        /// <summary>Order of two values, or null when they are not comparable (different kinds, null, other types).</summary>
        internal static int? CompareValues(object a, object b)
        {
            if (IsNumber(a) && IsNumber(b))
            {
                if (IsIntegral(a) && IsIntegral(b) && !(a is ulong) && !(b is ulong))
                    return Convert.ToInt64(a, CultureInfo.InvariantCulture).CompareTo(Convert.ToInt64(b, CultureInfo.InvariantCulture));
                return Convert.ToDouble(a, CultureInfo.InvariantCulture).CompareTo(Convert.ToDouble(b, CultureInfo.InvariantCulture));
            }
            if (a is string sa && b is string sb)
                return string.CompareOrdinal(sa, sb);
            if (a is bool ba && b is bool bb)
                return ba.CompareTo(bb);
            return null;
        }
    }
}
