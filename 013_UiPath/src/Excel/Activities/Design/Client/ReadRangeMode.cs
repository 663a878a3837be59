/*
 * Sets how much is read: address alone, headers, types, or data.
 */
namespace UiPath.Excel.Activities.Design.Client
{
    public enum ReadRangeMode
    {
        AddressOnly,
        ReadHeader,
        ReadHeaderAndTypes,
        ReadHeaderAndData
    }
}
