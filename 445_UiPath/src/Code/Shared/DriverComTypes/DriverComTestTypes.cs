namespace UiPath.Code.Shared.DriverComTypes
{
    /// <summary>
    /// A UI node that the driver's COM types hold, singly or as ancestors.
    /// </summary>
    internal class UiNodeType
    {
    }

    /// <summary>
    /// Test types used by unit test, beside <see cref="TestComClass"/>.
    /// </summary>
    internal class TestNestedComClass
    {
    }

    internal enum MyEnum
    {
    }
}
