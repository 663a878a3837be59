/*
 * Decrypts, in place, each public property marked Encrypted on an object and on the objects it
 * holds, using the key from FunctionalResources. Decrypt returns the same instance it was given,
 * so it can be chained.
 */
using System.Linq;
using System.Reflection;
using UiPath.Semantic.Activities.Attributes;
using UiPath.Semantic.Activities.Properties;
using UiPath.Semantic.Activities.Services;

namespace UiPath.Semantic.Activities.Extensions
{
    internal static class ObjectExtensions
    {
        public static T Decrypt<T>(this T value)
            where T : class
        {
            DecryptInternal(value, FunctionalResources.AesKey);
            return value;
        }

        private static void DecryptInternal(object toDecrypt, string encryptionKey)
        {
            if (toDecrypt == null)
            {
                return;
            }

            var properties = toDecrypt.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public);
            foreach (var prop in properties.Where(p => p.GetCustomAttribute<EncryptedAttribute>() != null))
            {
                // The current value is read as a string, passed to EncryptionManager with the key,
                // and the result is written back over it.
                var value = EncryptionManager.Decrypt(prop.GetValue(toDecrypt) as string, encryptionKey);
                prop.SetValue(toDecrypt, value);
            }

            // Recurses into writable class-typed properties, skipping strings and arrays. A null
            // child stops at the null guard.
            foreach (var prop in properties.Where(p => p.CanWrite && p.PropertyType.IsClass && p.PropertyType != typeof(string) && !p.PropertyType.IsArray))
            {
                DecryptInternal(prop.GetValue(toDecrypt), encryptionKey);
            }
        }
    }
}
