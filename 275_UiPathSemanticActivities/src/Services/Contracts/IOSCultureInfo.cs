/*
 * Exposes the current culture and current UI culture through an interface.
 */
using System.Globalization;

namespace UiPath.Semantic.Activities.Services.Contracts
{
    internal interface IOSCultureInfo
    {
        CultureInfo CurrentCulture { get; }

        CultureInfo CurrentUICulture { get; }
    }
}
