// Stand-in for the XAML services: attachable properties kept per object, and a reader over a XAML
// stream. No XAML object writer is here, so loading a document is refused.
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;

namespace System.Xaml
{
    /// <summary>Names a property that one type attaches to objects of any type.</summary>
    public class AttachableMemberIdentifier : IEquatable<AttachableMemberIdentifier>
    {
        public AttachableMemberIdentifier(Type declaringType, string memberName)
        {
            DeclaringType = declaringType;
            MemberName = memberName;
        }

        public Type DeclaringType { get; }
        public string MemberName { get; }

        public bool Equals(AttachableMemberIdentifier other) =>
            other is not null && other.DeclaringType == DeclaringType && other.MemberName == MemberName;

        public override bool Equals(object obj) => Equals(obj as AttachableMemberIdentifier);
        public override int GetHashCode() => HashCode.Combine(DeclaringType, MemberName);
        public override string ToString() => DeclaringType is null ? MemberName : DeclaringType + "." + MemberName;
    }

    /// <summary>Keeps the attached property values of each object for as long as the object lives.</summary>
    public static class AttachablePropertyServices
    {
        private static readonly ConditionalWeakTable<object, Dictionary<AttachableMemberIdentifier, object>> Store = new();

        public static void SetProperty(object instance, AttachableMemberIdentifier name, object value)
        {
            ArgumentNullException.ThrowIfNull(instance);
            var bag = Store.GetOrCreateValue(instance);
            lock (bag)
            {
                bag[name] = value;
            }
        }

        public static bool RemoveProperty(object instance, AttachableMemberIdentifier name)
        {
            if (instance is null || !Store.TryGetValue(instance, out var bag)) return false;
            lock (bag)
            {
                return bag.Remove(name);
            }
        }

        public static bool TryGetProperty<T>(object instance, AttachableMemberIdentifier name, out T value)
        {
            value = default;
            if (instance is null || !Store.TryGetValue(instance, out var bag)) return false;
            lock (bag)
            {
                if (!bag.TryGetValue(name, out var stored) || stored is not T typed && stored is not null) return false;
                value = (T)stored;
                return true;
            }
        }

        public static int GetAttachedPropertyCount(object instance)
        {
            if (instance is null || !Store.TryGetValue(instance, out var bag)) return 0;
            lock (bag)
            {
                return bag.Count;
            }
        }
    }

    public abstract class XamlReader : IDisposable
    {
        public void Close() => Dispose();

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing) { }
    }

    /// <summary>Holds the XAML text of a stream for a loader.</summary>
    public class XamlXmlReader : XamlReader
    {
        public XamlXmlReader(Stream stream, XamlXmlReaderSettings settings) : this(stream) => Settings = settings;

        public XamlXmlReaderSettings Settings { get; }

        public XamlXmlReader(Stream stream)
        {
            using var reader = new StreamReader(stream, leaveOpen: true);
            Text = reader.ReadToEnd();
        }

        public string Text { get; }
    }

    public class XamlXmlReaderSettings
    {
        /// <summary>The assembly that XAML types without an assembly name resolve from.</summary>
        public System.Reflection.Assembly LocalAssembly { get; set; }
    }

    public static class XamlServices
    {
        /// <summary>No XAML object writer is in this stand-in: loading reports that.</summary>
        public static object Load(XamlReader xamlReader) =>
            throw new NotSupportedException("Loading XAML is not available in this build.");
    }
}
