using System;
using System.Collections;
using System.ComponentModel;
using System.Reflection;

namespace UiPath.Studio.Plugin.Workflow.Utilities
{
    internal static class XamlUtilities
    {
        /// <summary>
        /// Gets a <see cref="TypeConverter"/> instance that corresponds to the <see cref="Type"/>.
        /// This is a wrapper around <see cref="TypeDescriptor.GetConverter(Type)"/> and considers a special case
        /// where the converter named by the type's <see cref="TypeConverterAttribute"/> is not public
        /// and therefore is not created by GetConverter.
        /// </summary>
        public static TypeConverter GetConverter(Type itemType)
        {
            TypeConverter converter = TypeDescriptor.GetConverter(itemType);
            // The converter is used as returned unless it is null or the base TypeConverter, which
            // means no specific converter was found.
            if (converter == null || converter.GetType() == typeof(TypeConverter))
            {
                //// No specific TypeConverter was found.
                if (converterCache != null)
                {
                    // The cache only ever holds non-public converters created below.
                    converter = (TypeConverter)converterCache[itemType];
                    if (converter != null)
                    {
                        return converter;
                    }
                }

                TypeConverterAttribute typeConverterAttribute =
                    TypeDescriptor.GetAttributes(itemType)[typeof(TypeConverterAttribute)] as TypeConverterAttribute;
                if (typeConverterAttribute != null && typeConverterAttribute.ConverterTypeName != null)
                {
                    // Type.GetType with a name that is not assembly-qualified only finds types in
                    // the calling or core assembly; otherwise it returns null and the base
                    // converter is returned.
                    Type converterType = Type.GetType(typeConverterAttribute.ConverterTypeName);
                    if (converterType != null
                        && !converterType.IsPublic
                        && typeof (TypeConverter).IsAssignableFrom(converterType))
                    {
                        // We can't use ReflectionUtilities.CreateInstanceOrNull as the constructor
                        // is not public.
                        ConstructorInfo ctor = converterType.GetConstructor(new[] {typeof (Type)});
                        if (ctor != null)
                        {
                            converter = (TypeConverter)ctor.Invoke(new object[] { itemType });
                        }
                        else
                        {
                            // Needs a parameterless constructor; if there is none, this throws to
                            // the caller.
                            converter = (TypeConverter)Activator.CreateInstance(converterType);
                        }

                        // The cache is created lazily under the lock. Reads above happen outside
                        // the lock.
                        lock (converterCacheSyncObject)
                        {
                            if (converterCache == null)
                            {
                                converterCache = new Hashtable();
                                // Hooked once, when the cache is created, so a refreshed type's
                                // converter is dropped and rebuilt on the next call.
                                TypeDescriptor.Refreshed += delegate (RefreshEventArgs args)
                                {
                                    converterCache.Remove(args.TypeChanged);
                                };
                            }

                            converterCache[itemType] = converter;
                        }
                    }
                }
            }

            return converter;
        }

        static object converterCacheSyncObject = new object();
        static Hashtable converterCache;
    }
}
