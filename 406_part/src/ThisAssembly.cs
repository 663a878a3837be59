/// <summary>
/// Exposes assembly metadata strings as internal constants, which the compiler copies into each
/// call site that uses them.
/// </summary>
internal sealed class ThisAssembly {
  internal const string AssemblyProduct = "NLog.Mongo";
  internal const string AssemblyCompany = "TorsaVio";
  internal const string AssemblyCopyright = "Copyright © 2018 TorsaVio";
  internal const string AssemblyConfiguration = "Release";
  internal const string AssemblyVersion = "4.5.0.0";
  internal const string AssemblyFileVersion = "4.5.0.57";
  internal const string AssemblyInformationalVersion = "4.5.0.57";

  /// <summary>
  /// Private, so the class cannot be instantiated.
  /// </summary>
  private ThisAssembly() {
  }
}
