using System.Windows;

namespace UiPath.Studio.Contracts.Desktop
{
    /// <summary>
    /// The usual message boxes, built with the service's builder.
    /// </summary>
    public static class MessageBoxServiceExtensions
    {
        /// <summary>A Yes/No question; true for Yes, false for No, null when closed.</summary>
        public static bool? ShowQuestion(this IMessageBoxService service, string message, string caption)
            => service.Question(message, caption).Show();

        public static IMessageBoxBuilder Question(this IMessageBoxService service, string message, string caption = null)
            => service.GetBuilder(message, caption).WithImage(MessageBoxImage.Question).WithButtonSet(MessageBoxButton.YesNo);

        public static IMessageBoxBuilder Error(this IMessageBoxService service, string message, string caption) =>
            service.GetBuilder(message, caption).WithImage(System.Windows.MessageBoxImage.Error);

        public static IMessageBoxBuilder Information(this IMessageBoxService service, string message, string caption = null)
            => service.GetBuilder(message, caption).WithImage(MessageBoxImage.Information);

        public static void ShowInformation(this IMessageBoxService service, string message, string caption = null)
            => service.Information(message, caption).Show();

        public static IMessageBoxBuilder Warning(this IMessageBoxService service, string message, string caption = null)
            => service.GetBuilder(message, caption).WithImage(MessageBoxImage.Warning);

        public static void ShowWarning(this IMessageBoxService service, string message, string caption = null)
            => service.Warning(message, caption).Show();

        public static IMessageBoxBuilder GetBuilder(this IMessageBoxService service, string message)
            => service.GetBuilder(message, null);

        /// <summary>An error under the caption; the exception's text (when given) as its details.</summary>
        /// <summary>An error message box with the exception's message.</summary>
        public static void ShowError(this IMessageBoxService service, System.Exception exception)
            => service.ShowError(exception?.Message);

        public static void ShowError(this IMessageBoxService service, string message, string caption, System.Exception exception = null)
            => service.Error(message, caption).WithDetails(exception?.ToString()).Show();

        /// <summary>An error without a caption; the exception's text (when given) as its details.</summary>
        public static void ShowError(this IMessageBoxService service, string message, System.Exception ex)
            => service.ShowError(message, null, ex);
    }
}
