namespace UiPath.Common
{
    /// <summary>
    /// A message in the current culture together with its English text, as the resource class
    /// builds it.
    /// </summary>
    public class LocalizedString
    {
        public static readonly LocalizedString EmptyString = new LocalizedString(string.Empty, string.Empty);

        public LocalizedString(string localizedValue, string invariantValue)
        {
            LocalizedValue = localizedValue;
            InvariantValue = invariantValue;
        }

        public string LocalizedValue { get; }

        public string InvariantValue { get; }

        public bool IsEmpty => string.IsNullOrEmpty(LocalizedValue) && string.IsNullOrEmpty(InvariantValue);

        public override string ToString() => LocalizedValue;
    }
}
