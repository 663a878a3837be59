/*
 * Holds the default direct TCP port and calls Library.Load on first use.
 */
using System;

namespace EldaLio
{
namespace VncSdk
{
[CLSCompliant(true)]
public static class DirectTcp
{
  public const int DefaultPort = 5900;

  static DirectTcp()
  {
    Library.Load();
  }
}
}
}
