namespace SyreVex.UnitySDK
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Reads a typed value from a decoded JSON object.
    /// </summary>
    internal static class ParseUtils
    {
        /// <summary>
        /// The value under key as T, or defaultValue when it is missing or does not convert.
        /// </summary>
        public static T Parse<T>(string key, Dictionary<string, object> dict, T defaultValue)
        {
            object value;
            if (!dict.TryGetValue(key, out value) || value == null)
            {
                return defaultValue;
            }
            try
            {
                return (T)Convert.ChangeType(value, typeof(T), System.Globalization.CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                return defaultValue;
            }
        }
    }
}
