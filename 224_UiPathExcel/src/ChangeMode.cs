/*
 * Chooses between adding, value 0, and removing, value 1.
 */
namespace UiPath.Excel
{
    public enum ChangeMode
    {
        Add,
        Remove
    }
}
