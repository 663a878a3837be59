namespace UiPath.Studio.Activities.Api.Forms
{
    /// <summary>
    /// What identifies a form: its id, the name shown for it and its kind.
    /// </summary>
    public class FormMetadata
    {
        public FormSourceId Id { get; set; }
        public string DisplayName { get; set; }
        public string Kind { get; set; }
    }

    /// <summary>
    /// The metadata written at the top of a form file; readers take the same object as
    /// FormMetadata.
    /// </summary>
    public class FormSchemaMetadata : FormMetadata
    {
    }

    /// <summary>
    /// A form's id; ids with the same text are equal, and the text is what is written out.
    /// </summary>
    public sealed record FormSourceId
    {
        public FormSourceId(string value)
        {
            Value = value;
        }

        public string Value { get; }

        public override string ToString() => Value;
    }
}
