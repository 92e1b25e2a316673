/*
 * Parses JSON by recursive descent over one index passed by ref. ParseValue looks at the first
 * non-white character and branches to object, array, string, keyword or number, and each branch
 * moves the index past what it read. Objects and arrays call ParseValue again for each member.
 * Malformed text throws FormatException from Expect, Next or double.Parse, and JsonDecode turns
 * that into null.
 */
namespace SyreVex.UnitySDK
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Text;

    /// <summary>
    /// Decodes JSON text into List&lt;object&gt;, Dictionary&lt;string, object&gt;, double, string, bool
    /// and null. Text that is not JSON gives null.
    /// </summary>
    internal static class MiniJSONCustom
    {
        public static object JsonDecode(string json)
        {
            if (json == null)
            {
                return null;
            }
            int index = 0;
            try
            {
                object value = ParseValue(json, ref index);
                SkipWhite(json, ref index);
                // Leftover text rejects the whole input: "trueX" parses true, stops at index 4 of
                // 5, and gives null.
                return index == json.Length ? value : null;
            }
            catch (FormatException)
            {
                return null;
            }
        }

        static void SkipWhite(string json, ref int index)
        {
            while (index < json.Length && char.IsWhiteSpace(json[index]))
            {
                index++;
            }
        }

        static object ParseValue(string json, ref int index)
        {
            SkipWhite(json, ref index);
            // Empty or all-white input ends here, so JsonDecode("") gives null.
            if (index >= json.Length)
            {
                throw new FormatException();
            }
            char c = json[index];
            if (c == '{')
            {
                Dictionary<string, object> dict = new Dictionary<string, object>();
                index++;
                SkipWhite(json, ref index);
                // An empty object is taken before the loop, because the loop always reads a key
                // first.
                if (index < json.Length && json[index] == '}')
                {
                    index++;
                    return dict;
                }
                while (true)
                {
                    SkipWhite(json, ref index);
                    string key = ParseString(json, ref index);
                    SkipWhite(json, ref index);
                    Expect(json, ref index, ':');
                    // A repeated key keeps its last value.
                    dict[key] = ParseValue(json, ref index);
                    SkipWhite(json, ref index);
                    // After each member a comma or a closer must follow. A comma loops back for
                    // another key, so {"a":1,} fails in ParseString's opening Expect and gives
                    // null.
                    if (Next(json, ref index) == '}')
                    {
                        return dict;
                    }
                }
            }
            if (c == '[')
            {
                List<object> list = new List<object>();
                index++;
                SkipWhite(json, ref index);
                // An empty array is taken before the loop, because the loop always parses a value
                // first.
                if (index < json.Length && json[index] == ']')
                {
                    index++;
                    return list;
                }
                while (true)
                {
                    list.Add(ParseValue(json, ref index));
                    SkipWhite(json, ref index);
                    if (Next(json, ref index) == ']')
                    {
                        return list;
                    }
                }
            }
            if (c == '"')
            {
                return ParseString(json, ref index);
            }
            // Keywords match by prefix only; whatever follows is checked by Next or by the end
            // check in JsonDecode.
            if (Word(json, ref index, "true"))
            {
                return true;
            }
            if (Word(json, ref index, "false"))
            {
                return false;
            }
            if (Word(json, ref index, "null"))
            {
                return null;
            }
            int start = index;
            // The scan takes any run of digits, signs, points and exponent letters, and
            // double.Parse then decides whether it is a number. For example "1.5e3" gives 1500.0,
            // and an empty run, as from "x", throws FormatException. Every number comes back as a
            // double, whole ones too.
            while (index < json.Length && "+-0123456789.eE".IndexOf(json[index]) >= 0)
            {
                index++;
            }
            return double.Parse(json.Substring(start, index - start), NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        static char Next(string json, ref int index)
        {
            // Only a comma or a closing bracket may follow a value; anything else, or the end of
            // the text, is malformed.
            if (index >= json.Length || (json[index] != ',' && json[index] != '}' && json[index] != ']'))
            {
                throw new FormatException();
            }
            return json[index++];
        }

        static void Expect(string json, ref int index, char c)
        {
            if (index >= json.Length || json[index] != c)
            {
                throw new FormatException();
            }
            index++;
        }

        static bool Word(string json, ref int index, string word)
        {
            if (string.CompareOrdinal(json, index, word, 0, word.Length) != 0)
            {
                return false;
            }
            index += word.Length;
            return true;
        }

        static string ParseString(string json, ref int index)
        {
            Expect(json, ref index, '"');
            StringBuilder text = new StringBuilder();
            // An escaped quote is taken in the escape branch, so only an unescaped quote stops the
            // loop. If the text runs out first, the closing Expect throws.
            while (index < json.Length && json[index] != '"')
            {
                char c = json[index++];
                if (c == '\\' && index < json.Length)
                {
                    char e = json[index++];
                    switch (e)
                    {
                        case 'n': text.Append('\n'); break;
                        case 't': text.Append('\t'); break;
                        case 'r': text.Append('\r'); break;
                        case 'b': text.Append('\b'); break;
                        case 'f': text.Append('\f'); break;
                        case 'u':
                            text.Append((char)int.Parse(json.Substring(index, 4), NumberStyles.HexNumber));
                            index += 4;
                            break;
                        // Escapes such as \", \\ and \/ land here and add the character itself.
                        default: text.Append(e); break;
                    }
                }
                else
                {
                    text.Append(c);
                }
            }
            Expect(json, ref index, '"');
            return text.ToString();
        }
    }
}
