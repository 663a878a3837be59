namespace UiPath.Studio.DataBaseServer.Shared.Models.Workflow
{
    /// <summary>
    /// A property of a parsed activity and the expression it is set to.
    /// </summary>
    public interface IMemberModel
    {
        string DisplayName { get; }

        string DefinedExpression { get; }
    }

    public class MemberModel : IMemberModel
    {
        public string DisplayName { get; set; }

        public string DefinedExpression { get; set; }
    }
}
