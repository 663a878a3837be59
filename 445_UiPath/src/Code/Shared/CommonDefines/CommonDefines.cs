namespace UiPath.Code.Shared.CommonDefines
{
    /// <summary>
    /// A rectangle of the page, as the browser side reports it.
    /// </summary>
    internal class Bounds
    {
    }

    internal enum AttrListRestrictionMode
    {
    }

    internal enum ElementDataType
    {
        Win32 = 0
    }
}
