/*
 * Wraps a native connection pointer with value equality. Every BindNativePtr call creates a new
 * wrapper, so two wrappers are equal, and have the same hash, exactly when they hold the same
 * native pointer.
 */
using System;

namespace EldaLio
{
namespace VncSdk
{
[CLSCompliant(true)]
public sealed class Connection : IEquatable<Connection>
{
  private readonly IntPtr NativePtr;

  public bool Equals(Connection obj) { return Equals(this, obj); }
  public override bool Equals(object obj) { return Equals(this, obj as Connection); }
  public static bool operator ==(Connection a, Connection b) { return Equals(a, b); }
  public static bool operator !=(Connection a, Connection b){ return !Equals(a, b); }
  public override int GetHashCode() { return NativePtr.GetHashCode(); }

  internal IntPtr GetNativePtr()
  {
    if (NativePtr == IntPtr.Zero)
      throw new ObjectDisposedException(typeof(Connection).FullName);
    return NativePtr;
  }

  private Connection(IntPtr nativePtr)
  {
    NativePtr = nativePtr;
  }

  internal static Connection BindNativePtr(IntPtr ptr)
  {
    if (ptr == IntPtr.Zero) throw new NullReferenceException("ptr");
    return new Connection(ptr);
  }

  private static bool Equals(Connection a, Connection b)
  {
    if (ReferenceEquals(a, b)) return true;
    // Casting to object compares references and avoids recursing into the overloaded == operator.
    if ((object)a == null || (object)b == null) return false;
    return a.NativePtr == b.NativePtr;
  }
}
}
}
