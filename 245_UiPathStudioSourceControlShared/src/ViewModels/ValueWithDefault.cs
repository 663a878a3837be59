namespace UiPath.Studio.SourceControl.Shared.ViewModels
{
    /// <summary>
    /// When a command line argument is set to a value, the default value can no longer be set using <see cref="System.ComponentModel.DefaultValueAttribute"/>.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class ValueWithDefault<T> where T : struct
    {
        /// <summary>
        /// The default value
        /// </summary>
        public T DefaultValue { get; set; }

        /// <summary>
        /// The value explicitly set at runtime
        /// </summary>
        public T? ExplicitValue { get; set; }

        /// <summary>
        /// The actual value resulted from the explicit value, if any
        /// </summary>
        public T ResolvedValue => ExplicitValue ?? DefaultValue;
    }
}
