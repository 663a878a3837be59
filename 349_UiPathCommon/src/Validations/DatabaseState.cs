/*
 * Database check outcome: error, missing, empty, or containing data.
 */
namespace UiPath.Common.Validations
{
    public enum DatabaseState
    {
        Error = 0,
        Missing = 1,
        Empty = 2,
        NotEmpty = 3,
    }
}
