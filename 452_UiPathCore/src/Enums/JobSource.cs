/*
 * Job source values: Manual is 0 and Schedule is 1, by declaration order.
 */
namespace UiPath.Core.Enums
{
    public enum JobSource
    {
        Manual,Schedule
    }
}
