/*
 * Turns any object into space-separated text using reflection. Strings, the listed numeric types
 * and enums are written with ToString. Any other object is opened one level: its public instance
 * fields are read, or, if it has none, its public properties. Members are processed through the
 * same rules at one less depth.
 */
using System;
using System.Text;
using WpfHook.Scraping.Contracts;

namespace WpfHook.Scraping.Text
{
    class ObjectTextScraper : ITextScraper
    {
        private const string Separator = " ";

        /// <summary>
        /// A depth of 2 means the top object may be opened, while its members, at depth 1, are
        /// written only if they are of a listed type or an enum. For example, System.Windows.Point
        /// at (3, 4) has no public fields, so its X and Y properties give "3 4".
        /// </summary>
        private int _maxDepth;
        public ObjectTextScraper()
        {
            _maxDepth = 2;
        }
        public string ScrapeObject(object obj)
        {
            var stringBuilder = new StringBuilder("");
            ScrapeImpl(obj, stringBuilder, _maxDepth);
            return stringBuilder.ToString();
        }

        void ScrapeImpl(object obj, StringBuilder stringBuilder, int depth)
        {
            if (obj == null || depth <= 0)
                return;
            var type = obj.GetType();
            // Types outside the list, such as bool or decimal, are not stringified. They take the
            // reflection branch instead.
            if (-1 != Array.IndexOf(_stringifyTypes, type) || type.IsEnum)
            {
                var text = obj.ToString();
                stringBuilder.AddSeparatorAndText(Separator, text);
            }
            else if (1 < depth)
            {
                if (type.IsClass || type.IsValueType)
                {
                    var fieldInfos = type.GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance);
                    // Any public field makes the properties be ignored, even if they hold the
                    // visible values.
                    if (0 < fieldInfos.Length)
                    {
                        foreach (var fieldInfo in fieldInfos)
                        {
                            // Each member read is guarded on its own, so a throwing getter, or an
                            // indexed property read without indexes, is skipped while the rest
                            // continue.
                            try
                            {
                                var val = fieldInfo.GetValue(obj);
                                ScrapeImpl(val, stringBuilder, depth - 1);
                            }
                            catch { }
                        }
                    }
                    else
                    {
                        foreach (var propInfo in type.GetProperties(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance))
                        {
                            try
                            {
                                var val = propInfo.GetValue(obj, null);
                                ScrapeImpl(val, stringBuilder, depth - 1);
                            }
                            catch { }
                        }
                    }
                }
            }
        }

        static Type[] _stringifyTypes = new Type[] { typeof(string), typeof(double), typeof(float), typeof(int), typeof(uint), typeof(Int64), typeof(UInt64) };
    }
}
