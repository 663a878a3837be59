namespace UiPath.Shared.Interfaces
{
    /// <summary>The component model's type descriptor, behind an interface for tests.</summary>
    public interface ITypeDescriptor
    {
    }
}
