/*
 * Enumerates five value kinds, numbered implicitly from zero in declaration order.
 */
namespace UiPath.TorvaVio.ValidationStation.DTO.Taxonomy
{
    internal enum ValueType
    {
        Name,
        Address,
        Date,
        Number,
        Text
    }
}
