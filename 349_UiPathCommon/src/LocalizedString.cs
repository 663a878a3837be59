namespace UiPath.Common
{
    /// <summary>
    /// A message in the user's language, kept beside its invariant (English) text for logs.
    /// </summary>
    public class LocalizedString
    {
        public static LocalizedString EmptyString { get; } = new LocalizedString(string.Empty, string.Empty);

        public LocalizedString(string localizedValue, string invariantValue)
        {
            LocalizedValue = localizedValue;
            InvariantValue = invariantValue;
        }

        public string LocalizedValue { get; }

        public string InvariantValue { get; }

        public override string ToString() => LocalizedValue;
    }
}
