/*
 * Try-pattern parse: returns false instead of throwing on bad input.
 */
using UiPath.Solutions.Core.Abstractions.Bindings;

namespace UiPath.ResourceBuilder.Services.Bindings;

public interface IBindingsMetadataSerializer
{
    bool TryDeserialize(string input, out BindingsMetadata bindingsMetadata);
}
