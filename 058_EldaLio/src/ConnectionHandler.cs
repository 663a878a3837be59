/*
 * Abstract base that exposes a native handler pointer to subclasses and calls Library.Load on
 * first use.
 */
using System;

namespace EldaLio
{
namespace VncSdk
{
[CLSCompliant(true)]
public abstract class ConnectionHandler
{
  internal abstract IntPtr GetNativePtr();

  internal void DisposeCallbackRefs() {}

  protected ConnectionHandler() {}

  static ConnectionHandler()
  {
    Library.Load();
  }
}
}
}
