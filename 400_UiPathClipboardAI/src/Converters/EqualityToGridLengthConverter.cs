using System.Windows;

namespace UiPath.ClipboardAI.Converters
{
    /// <summary>
    /// Opinionated converter that operates with <see cref="GridLength"/>.
    /// </summary>
    internal class EqualityToGridLengthConverter : UiPath.Shared.Activities.Design.Converters.EqualityToGenericConverter<GridLength>
    {
    }
}
