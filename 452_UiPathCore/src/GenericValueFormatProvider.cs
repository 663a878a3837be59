/*
 * Extends IFormatProvider with a pattern string and a display name.
 */
using System;

namespace UiPath.Core
{
    public interface GenericValueFormatProvider : IFormatProvider
    {
        string Pattern { get; }

        string DisplayName { get; }
    }
}
