// Ignore Spelling: Profiler

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using Newtonsoft.Json.Serialization;
using UiPath.ActivitiesMetadata.Shared;

namespace UiPath.StudioWeb.Profiling
{
    /// <summary>
    /// Non-concurrent store of per-method timing totals, chosen by ProfilerStore when running in a
    /// browser.
    /// </summary>
    internal class BlazorStore : IStore
    {
        private readonly Dictionary<MethodBase, ProfilingData> _data = new Dictionary<MethodBase, ProfilingData>();
    
        public void Log(MethodBase methodBase, TimeSpan elapsed)
        {     
            long elapsedTicks = elapsed.Ticks;
        
            // ProfilingData is a class, so the instance from TryGetValue is updated in place and
            // nothing has to be written back.
            if (_data.TryGetValue(methodBase, out ProfilingData current))
            {
                current.MinTime = Math.Min(current.MinTime, elapsedTicks);
                current.MaxTime = Math.Max(current.MaxTime, elapsedTicks);
                current.TotalTime += elapsedTicks;
                current.TotalCalls++;   
            }
            else
            {
                // The first call for a method seeds min, max and total with the same tick count
                // and sets the count to one.
                _data[methodBase] = new ProfilingData
                {
                    MinTime = elapsedTicks,
                    MaxTime = elapsedTicks,
                    TotalTime = elapsedTicks,
                    TotalCalls = 1
                };
            }
        }

        public IEnumerable<KeyValuePair<MethodBase, ProfilingData>> AsEnumerable()
        {
            // Enumerable.AsEnumerable hands back the dictionary itself, not a copy, so callers see
            // live entries. They should enumerate only while no Log call is adding keys.
            return _data.AsEnumerable();
        }

        public void Clear()
        {
            _data.Clear();
        }
    }
}

namespace UiPath.StudioWeb.Profiling
{
    /// <summary>
    /// Value-type counterpart of ProfilingData for the concurrent store, where every update builds
    /// a new value instead of changing one in place.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public struct DesktopProfilingData
    {
        public long MinTime { get; set; }

        public long MaxTime { get; set; }

        public long TotalTime { get; set; }
        
        public int TotalCalls { get; set; }
        
        /// <summary>
        /// Copies the fields into a new ProfilingData, so the result is a detached snapshot of the
        /// struct.
        /// </summary>
        public static implicit operator ProfilingData(DesktopProfilingData source)
        {
            return new ProfilingData
            {
                MinTime = source.MinTime,
                MaxTime = source.MaxTime,
                TotalTime = source.TotalTime,
                TotalCalls = source.TotalCalls
            };
        }
    }
}

namespace UiPath.StudioWeb.Profiling
{
    /// <summary>
    /// Thread-safe store used outside the browser, built on a ConcurrentDictionary.
    /// </summary>
    internal class DesktopStore : IStore
    {
        private readonly ConcurrentDictionary<MethodBase, DesktopProfilingData> _data = new ConcurrentDictionary<MethodBase, DesktopProfilingData>();
        
        public void Log(MethodBase methodBase, TimeSpan elapsed)
        {     
            long elapsedTicks = elapsed.Ticks;
            // The update delegate derives a fresh struct from the current value, so a retry under
            // contention recomputes from whatever is current. For example, min 5, max 20, total 40
            // and 3 calls, logged with 10, give min 5, max 20, total 50 and 4 calls.
            _data.AddOrUpdate(methodBase,
                _ => new DesktopProfilingData
                {
                    MinTime = elapsedTicks,
                    MaxTime = elapsedTicks,
                    TotalTime = elapsedTicks,
                    TotalCalls = 1
                },
                (_, existing) => new DesktopProfilingData
                {
                    MinTime = Math.Min(existing.MinTime, elapsedTicks),
                    MaxTime = Math.Max(existing.MaxTime, elapsedTicks),
                    TotalTime = existing.TotalTime + elapsedTicks,
                    TotalCalls = existing.TotalCalls + 1
                });
        }
        
        public IEnumerable<KeyValuePair<MethodBase, ProfilingData>> AsEnumerable()
        {
            // Each value goes through the implicit conversion, so readers get new ProfilingData
            // objects. Enumerating a ConcurrentDictionary does not throw on concurrent writes, but
            // it is not a point-in-time snapshot.
            return _data.Select(pair => new KeyValuePair<MethodBase, ProfilingData>(pair.Key, pair.Value));
        }
        
        public void Clear()
        {
            _data.Clear();
        }
    }
}

namespace UiPath.StudioWeb.Profiling
{
    /// <summary>
    /// Display form of a store entry, with tick counts converted to milliseconds.
    /// </summary>
    [ExcludeFromCodeCoverage]
    [DebuggerDisplay("NamedProfilingData {Name}")]
    public class NamedProfilingData
    {
        public NamedProfilingData(string name, ProfilingData data)
        {
            Name = name;
            MinTime = AdjustToMilliseconds(data.MinTime);
            MaxTime = AdjustToMilliseconds(data.MaxTime);
            TotalTime = AdjustToMilliseconds(data.TotalTime);
            TotalCalls = data.TotalCalls;
        }

        private static decimal AdjustToMilliseconds(long ticks)
        {
            // Divides by ticks per second, then scales to milliseconds and rounds to two places
            // with banker's rounding. For example, 12345 ticks give 1.2345 ms, shown as 1.23.
            return decimal.Round(ticks / (decimal)TimeSpan.TicksPerSecond * 1000, 2);
        }

        public string Name { get; }
        public decimal MinTime { get; }

        public decimal MaxTime { get; }

        public decimal TotalTime { get; }

        /// <summary>
        /// Kept as decimal so AvgTime divides in decimal arithmetic.
        /// </summary>
        public decimal TotalCalls { get; }

        /// <summary>
        /// Divides the already rounded total, so 1.23 ms over 3 calls gives 0.41. A zero count
        /// would throw DivideByZeroException, but store entries start at one call.
        /// </summary>
        public decimal AvgTime => decimal.Round(TotalTime / TotalCalls, 2);
    }
}

namespace UiPath.StudioWeb.Profiling
{
    /// <summary>
    /// Synthetic MethodBase that names a method only by type and name, so it can key the same
    /// dictionaries as real reflection objects.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public sealed class ProfiledMethod : MethodBase
    {
        /// <summary>
        /// Only reached after Equals(object) has checked that the argument is non-null and of this
        /// exact type.
        /// </summary>
        bool Equals(ProfiledMethod other)
        {
            return DeclaringType == other.DeclaringType && Name == other.Name;
        }

        public override bool Equals(object obj)
        {
            if (obj is null) return false;
            if (ReferenceEquals(this, obj)) return true;
            // Requires the exact same runtime type, so a real MethodInfo with the same type and
            // name never equals a ProfiledMethod. Two ProfiledMethods for the same pair do, and so
            // they share one store entry.
            return obj.GetType() == GetType() && Equals((ProfiledMethod) obj);
        }

        public override int GetHashCode()
        {
            // Hashes the same two fields that Equals compares, keeping dictionary lookups
            // consistent.
            return HashCode.Combine(DeclaringType, Name);
        }

        public ProfiledMethod(Type type, string name)
        {
            DeclaringType = type;
            // ReflectedType mirrors the declaring type because GetDisplayText reads ReflectedType
            // to build the row name.
            ReflectedType = type;
            Name = name;
        }

        /// <summary>
        /// Reports no attributes at all, for either overload or IsDefined.
        /// </summary>
        public override object[] GetCustomAttributes(bool inherit)
        {
            return Array.Empty<object>();
        }

        public override object[] GetCustomAttributes(Type attributeType, bool inherit)
        {
            return Array.Empty<object>();
        }

        public override bool IsDefined(Type attributeType, bool inherit)
        {
            return false;
        }

        public override Type DeclaringType { get; }

        public override MemberTypes MemberType => MemberTypes.Method;

        public override string Name { get; }

        public override Type ReflectedType { get; }

        public override MethodImplAttributes GetMethodImplementationFlags()
        {
            return MethodImplAttributes.IL;
        }

        public override ParameterInfo[] GetParameters()
        {
            return Array.Empty<ParameterInfo>();
        }

        public override object Invoke(object obj, BindingFlags invokeAttr, Binder binder, object[] parameters, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        public override MethodAttributes Attributes => MethodAttributes.Public;

        public override RuntimeMethodHandle MethodHandle => throw new NotImplementedException();
    }
}

namespace UiPath.StudioWeb.Profiling
{
        /// <summary>
        /// Static entry point over a single store chosen once in the static constructor. Logging,
        /// reading, CSV export and clearing all go through that one instance.
        /// </summary>
        [ExcludeFromCodeCoverage]
    public static class ProfilerStore
    {
        private static readonly IStore _store;

        public static void Log(MethodBase methodBase, TimeSpan elapsed, string label)
        {
            _store.Log(methodBase, elapsed);
        }

        public static void Log(Type type, string methodName, TimeSpan elapsed, string label)
        {
            // A new ProfiledMethod is built on every call, but value equality makes repeated calls
            // for one type and name add up under a single key.
            _store.Log(new ProfiledMethod(type, methodName), elapsed);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static string GetDisplayText(MethodBase methodBase)
        {
            // A null ReflectedType leaves the text starting with a bare dot before the method
            // name.
            return $"{methodBase.ReflectedType?.Name}.{methodBase.Name}";
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static string GetDisplayText(Type type, string methodName)
        {
            // A null type yields just the method name.
            return type is null ? methodName : $"{type.Name}.{methodName}";
        }

        public static IEnumerable<NamedProfilingData> GetProfilingData()
        {
            return GetNamedProfilingData(_store);
        }

        internal static IEnumerable<NamedProfilingData> GetNamedProfilingData(IStore store)
        {
            // Overloads of one method keep separate store keys, so they appear as separate rows
            // with identical names. The sort by descending total time is deferred and reruns on
            // each enumeration.
            return store.AsEnumerable().Select(pair => new NamedProfilingData(GetDisplayText(pair.Key), pair.Value))
                .OrderByDescending(x => x.TotalTime);
        }

        public static string GetProfilingDataCsv()
        {
            return ToCsv(GetProfilingData());
        }

        /// <summary>
        /// Semicolon-separated text, with a trailing semicolon after every field including the
        /// last. The header order matches the order of the values in each row.
        /// </summary>
        internal static string ToCsv(IEnumerable<NamedProfilingData> results)
        {
            var sb = new StringBuilder();
            void WriteString(string s)
            {
                sb.Append('"');
                // Embedded quotes are doubled, so a"b is written as "a""b".
                sb.Append(s.Replace("\"", "\"\""));
                sb.Append('"');
                sb.Append(';');
            }

            void WriteNumber(decimal f)
            {
                // StringBuilder formats a decimal with the current culture, which may use a comma
                // as the decimal separator; the semicolon separator keeps that from splitting
                // fields.
                sb.Append(f);
                sb.Append(';');
            }

            WriteString(nameof(NamedProfilingData.Name));
            WriteString(nameof(NamedProfilingData.MinTime));
            WriteString(nameof(NamedProfilingData.AvgTime));
            WriteString(nameof(NamedProfilingData.MaxTime));
            WriteString(nameof(NamedProfilingData.TotalTime));
            WriteString(nameof(NamedProfilingData.TotalCalls));
            sb.AppendLine();
            foreach (var result in results)
            {
                WriteString(result.Name);
                WriteNumber(result.MinTime);
                WriteNumber(result.AvgTime);
                WriteNumber(result.MaxTime);
                WriteNumber(result.TotalTime);
                // TotalCalls comes from an int, so it is printed with no fraction digits.
                WriteNumber(result.TotalCalls);
                sb.AppendLine();
            }

            return sb.ToString();
        }

        /// <summary>
        /// Resets every entry in the shared store; GetProfilingData afterwards reflects only later
        /// logs.
        /// </summary>
        public static void ClearProfilingData()
        {
            _store.Clear();
        }

        static ProfilerStore()
        {
            // Decided once per process: a WebAssembly browser host gets the non-concurrent store,
            // and any other platform gets the concurrent one.
            _store = OperatingSystem.IsBrowser()
                ? new BlazorStore()
                : new DesktopStore();
        }
    }
}

namespace UiPath.StudioWeb.Profiling
{
    /// <summary>
    /// Raw tick counts per method. The mutable class lets BlazorStore update entries in place.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class ProfilingData
    {
        public long MinTime { get; set; }

        public long MaxTime { get; set; }

        public long TotalTime { get; set; }

        public int TotalCalls { get; set; }
    }
}
