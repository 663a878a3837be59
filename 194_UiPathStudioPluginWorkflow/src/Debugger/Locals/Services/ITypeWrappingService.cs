namespace UiPath.Studio.Plugin.Workflow.Debugger.Locals.Services
{
    /// <summary>
    /// Describes the types of the designer's domain to the locals panel, by their full names.
    /// </summary>
    public interface ITypeWrappingService
    {
        Models.TypeWrapper GetTypeWrapper(string fullTypeName);

        /// <summary>The type of the elements of the collection type named.</summary>
        Models.TypeWrapper GetElementType(string parentFullTypeName);
    }
}
