namespace UiPath.Studio.ObjectBrowser.Services.FindReferences
{
    /// <summary>
    /// The objects whose references are looked for; no references (null) looks for the references of every object.
    /// </summary>
    public class FindObjectReferencesArgs
    {
        public FindObjectReferencesArgs()
        {
        }

        public FindObjectReferencesArgs(string reference)
        {
            References = reference == null ? null : new[] { reference };
        }

        public FindObjectReferencesArgs(string[] references)
        {
            References = references;
        }

        public string[] References { get; }
    }
}
