using System.Collections.Generic;

namespace UiPath.Licensing.Library.Extended.Implementation;

/// <summary>
/// Supplies model data sent with license requests.
/// </summary>
internal interface ILicensingModelDataProvider
{
    /// <summary>
    /// Returns a string key-value dictionary containing the license model minus the upcoming license counters
    /// </summary>
    IDictionary<string,string> LicensingModelData();
}
