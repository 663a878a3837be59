/*
 * Empty marker types that stand in for loading and too-short-input suggestions.
 */
using UiPath.Studio.TMHApi.Models;

namespace UiPath.Studio.Plugin.TMH.Utils
{
    public class AutoCompleteBoxLoaderItem
    {
    }

    public class AutoCompleteBoxMoreItem
    {
    }
}
