/*
 * Three environment kinds: Dev is 0, Test 1 and Prod 2, by declaration order.
 */
namespace UiPath.Core.Enums
{
    public enum EnvironmentType
    {
        Dev,Test,Prod 
    }
}
