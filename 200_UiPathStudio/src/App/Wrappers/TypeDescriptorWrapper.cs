using UiPath.Shared.Interfaces;

namespace UiPath.Studio.App.Wrappers
{
    public class TypeDescriptorWrapper : ITypeDescriptor
    {
    }
}
