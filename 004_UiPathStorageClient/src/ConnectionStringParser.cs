using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;

namespace UiPath.Storage.Client
{
    /// <summary>
    /// Allows typed parsing of .NET-style connection strings.
    /// </summary>
    public class ConnectionStringParser
    {
        /// <summary>
        /// Seperator separates the assignments.
        /// </summary>
        public const char SeparatorSymbol = ';';

        /// <summary>
        /// Symbol assigning the values to the keys.
        /// </summary>
        public const char EqualitySymbol = '=';

        /// <summary>
        /// Dictionary containing the connection string entries.
        /// </summary>
        private readonly Dictionary<string, string> _dictionary = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);

        /// <summary>
        /// Constructs the instance from the specified connection string.
        /// </summary>
        /// <param name="connectionString">Connection string to parse.</param>
        /// <param name="separatorSymbol">Character ot use to separate the assignments, semicolon by default.</param>
        /// <param name="equalitySymbol">Character to use to assign values to the keys, equality symbol by default.</param>
        /// <exception cref="ArgumentNullException">if the <paramref name="connectionString"/> parameter is <code>null</code>.</exception>
        public ConnectionStringParser(string connectionString, char separatorSymbol = SeparatorSymbol, char equalitySymbol = EqualitySymbol)
        {
            // A null string is a caller error, while an empty one is reported below as a parse
            // error.
            if (connectionString == null) throw new ArgumentNullException(nameof(connectionString));

            // Empty entries are dropped, so "a=1;;b=2" and a trailing separator are accepted.
            var segments = connectionString.Split(new[] { separatorSymbol }, StringSplitOptions.RemoveEmptyEntries);
            // Also reached for a string made only of separators, such as ";;".
            if (segments.Length == 0) throw new ArgumentException("Parse error: The connection string is empty.", nameof(connectionString));

            foreach (var segment in segments)
            {
                // Segments that are only whitespace, such as "a=1; ;b=2", are skipped instead of
                // failing.
                if (!string.IsNullOrWhiteSpace(segment))
                {
                    // Splitting into at most two parts keeps later equality symbols inside the
                    // value, so "k=a=b" gives key "k" and value "a=b". A segment with no equality
                    // symbol, or one that starts with it, yields one part and fails below.
                    var pair = segment.Split(new[] { equalitySymbol }, 2, StringSplitOptions.RemoveEmptyEntries);
                    if (pair.Length != 2) throw new ArgumentException("Parse error: The connection string has an invalid assignment (" + segment + ").", nameof(connectionString));

                    var key = pair[0].Trim();
                    // Reached for a key made only of whitespace, such as " =x".
                    if (key == string.Empty) throw new ArgumentException("Parse error: The connection string contains an empty key.", nameof(connectionString));
                    var value = pair[1].Trim();
                    // Reached for a value made only of whitespace, such as "k= ".
                    if (value == string.Empty) throw new ArgumentException("Parse error: The connection string contains an empty value.", nameof(connectionString));

                    // Keys compare without regard to case and the last assignment wins, so
                    // "Key=1;key=2" keeps "2".
                    _dictionary[key] = value;
                }
            }
        }

        /// <summary>
        /// Gets the value for the specified key.
        /// </summary>
        /// <param name="key">Name of the key.</param>
        /// <param name="required">True if the key value should be treated as required.</param>
        /// <returns>The value of the connection string entry.</returns>
        /// <exception cref="ArgumentException">if the value is required but not available.</exception>
        public string GetValue(string key, bool required = true)
        {
            if (_dictionary.TryGetValue(key, out var value))
            {
                return value;
            }

            // Optional keys that are missing yield null, which the typed overload turns into
            // default(T).
            if (required) throw new ArgumentException("Parse error: The connection string does not contain the required property " + key + ".");
            return null;
        }

        /// <summary>
        /// Gets the typed value for the specified key.
        /// </summary>
        /// <param name="key">Name of the key.</param>
        /// <param name="required">True if the key value should be treated as required.</param>
        /// <typeparam name="T">Type required for the value.</typeparam>
        /// <returns>The value of the connection string entry.</returns>
        /// <exception cref="ArgumentException">if the value is required but not available.</exception>
        public T GetValue<T>(string key, bool required = true)
        {
            var value = GetValue(key, required);
            // A missing optional key gives default(T), for example false for bool, not an error.
            if (value == null) return default;

            TypeConverter converter = TypeDescriptor.GetConverter(typeof(T));
            // A value the converter rejects, such as "yes" for bool, is reported as if the
            // property were missing.
            if (converter.IsValid(value))
            {
                return (T)converter.ConvertFromString(value);
            }

            throw new ArgumentException("Parse error: The connection string does not contain the required property " + key + " of type " + typeof(T).Name + ".");
        }

        /// <summary>
        /// Removes the key from the attributes.
        /// </summary>
        /// <param name="key">Name of the key to remove.</param>
        public void Remove(string key)
        {
            _dictionary.Remove(key);
        }

        /// <summary>
        /// Renders the contents as string.
        /// </summary>
        /// <returns>The connection string.</returns>
        public override string ToString()
        {
            var builder = new StringBuilder();
            // Entries are written sorted by key, so the output order can differ from the input,
            // and a custom separator or equality symbol from the constructor is not used here.
            foreach (var pair in _dictionary.OrderBy(x => x.Key))
            {
                if (builder.Length > 0) builder.Append(SeparatorSymbol);
                builder.Append(pair.Key).Append(EqualitySymbol).Append(pair.Value);
            }
            return builder.ToString();
        }
    }
}
