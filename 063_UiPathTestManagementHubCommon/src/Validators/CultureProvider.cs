using System.Collections.Generic;
using System.Globalization;

namespace UiPath.TestManagementHub.Common.Validators;

/// <summary>
/// The culture that parses and formats values exchanged with other systems (dates, numbers), whatever the server's culture.
/// </summary>
public static class CultureProvider
{
    public static readonly CultureInfo DefaultCulture = CultureInfo.InvariantCulture;

    /// <summary>
    /// The cultures that requests may ask for: those with translation files, which are only the
    /// neutral resources here.
    /// </summary>
    public static readonly IReadOnlyList<CultureInfo> SupportedCultures = new[] { DefaultCulture };
}
