namespace UiPath.CommandLine
{
    /// <summary>
    /// The options of one robot command-line verb; a verb whose switches contradict each other
    /// says so through IsValid.
    /// </summary>
    public abstract class Verb
    {
        public virtual bool IsValid => true;
    }
}
