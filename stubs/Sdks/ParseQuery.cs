// Stand-in for the Parse Unity SDK's queries (not the real SDK): ParseQuery<T> and ParseQueryExtensions.Or,
// evaluated for real over ParseStore's objects of the query's class, as the server does (a negative skip fails).
// Each method returns a new query.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Parse
{
    public class ParseQuery<T> where T : ParseObject
    {
        private readonly string className;
        private readonly Func<Dictionary<string, object>, bool> filter;
        private readonly string orderKey;
        private readonly int skip;
        private readonly int limit;

        /// <summary>A query over the class of T: _User for ParseUser, else T's name.</summary>
        public ParseQuery() : this(typeof(T) == typeof(ParseUser) ? ParseUser.UserClass : typeof(T).Name) { }

        internal ParseQuery(string className) : this(className, null, null, 0, 100) { }

        private ParseQuery(string className, Func<Dictionary<string, object>, bool> filter, string orderKey, int skip, int limit)
        {
            this.className = className;
            this.filter = filter;
            this.orderKey = orderKey;
            this.skip = skip;
            this.limit = limit;
        }

        public ParseQuery<T> WhereEqualTo(string key, object value)
        {
            return Where(f => f.TryGetValue(key, out object v) && ParseStore.ValuesEqual(v, value));
        }

        public ParseQuery<T> WhereNotEqualTo(string key, object value)
        {
            return Where(f => !f.TryGetValue(key, out object v) || !ParseStore.ValuesEqual(v, value));
        }

        public ParseQuery<T> WhereGreaterThan(string key, object value)
        {
            return Where(f => f.TryGetValue(key, out object v) && ParseStore.CompareValues(v, value) > 0);
        }

        public ParseQuery<T> WhereGreaterThanOrEqualTo(string key, object value)
        {
            return Where(f => f.TryGetValue(key, out object v) && ParseStore.CompareValues(v, value) >= 0);
        }

        public ParseQuery<T> WhereExists(string key)
        {
            return Where(f => f.ContainsKey(key));
        }

        public ParseQuery<T> OrderByDescending(string key)
        {
            return new ParseQuery<T>(className, filter, key, skip, limit);
        }

        public ParseQuery<T> Skip(int count)
        {
            return new ParseQuery<T>(className, filter, orderKey, count, limit);
        }

        public ParseQuery<T> Limit(int count)
        {
            return new ParseQuery<T>(className, filter, orderKey, skip, count);
        }

        public Task<IEnumerable<T>> FindAsync()
        {
            return Task.Run(() => (IEnumerable<T>)Find());
        }

        public Task<int> CountAsync()
        {
            return Task.Run(() =>
            {
                lock (ParseStore.Sync)
                    return ParseStore.Objects(className).Count(Matches);
            });
        }

        /// <summary>
        /// A query matching any of this one and the others, with this one's class, order, skip and limit. As in the
        /// SDK, a query without conditions is left out of the "or" (it does not match everything).
        /// </summary>
        internal ParseQuery<T> Combine(ParseQuery<T>[] others)
        {
            var all = new List<ParseQuery<T>> { this };
            all.AddRange(others);
            return new ParseQuery<T>(className, f => all.Any(q => q.filter != null && q.filter(f)), orderKey, skip, limit);
        }

        internal List<T> Find()
        {
            if (skip < 0)
                throw new ParseException("bad skip " + skip + ": the server takes no negative skip");
            lock (ParseStore.Sync)
            {
                IEnumerable<StoredObject> found = ParseStore.Objects(className).Where(Matches);
                if (orderKey != null)
                    found = found.OrderByDescending(o => o, Comparer<StoredObject>.Create(CompareByKey));
                return found.Skip(skip).Take(limit).Select(o => (T)ParseObject.FromStore(className, o)).ToList();
            }
        }

        private bool Matches(StoredObject o)
        {
            return filter == null || filter(o.Fields);
        }

        private ParseQuery<T> Where(Func<Dictionary<string, object>, bool> condition)
        {
            Func<Dictionary<string, object>, bool> previous = filter;
            return new ParseQuery<T>(className, previous == null ? condition : f => previous(f) && condition(f),
                orderKey, skip, limit);
        }

        // Ascending order on orderKey: a missing key or null first, then bools, numbers, strings.
        private int CompareByKey(StoredObject x, StoredObject y)
        {
            x.Fields.TryGetValue(orderKey, out object a);
            y.Fields.TryGetValue(orderKey, out object b);
            int kindA = Kind(a), kindB = Kind(b);
            if (kindA != kindB)
                return kindA.CompareTo(kindB);
            return ParseStore.CompareValues(a, b) ?? 0;
        }

        private static int Kind(object v)
        {
            if (v is bool) return 1;
            if (ParseStore.IsNumber(v)) return 2;
            if (v is string) return 3;
            return 0;
        }
    }

    public static class ParseQueryExtensions
    {
        public static ParseQuery<T> Or<T>(this ParseQuery<T> source, params ParseQuery<T>[] queries) where T : ParseObject
        {
            return source.Combine(queries);
        }
    }
}
