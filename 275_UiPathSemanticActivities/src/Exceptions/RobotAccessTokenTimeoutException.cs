namespace UiPath.Semantic.Activities.Exceptions
{
    /// <summary>
    /// Raised when the robot does not hand out an access token within the time allowed.
    /// </summary>
    internal class RobotAccessTokenTimeoutException : SemaException
    {
        public RobotAccessTokenTimeoutException()
            : base("The robot did not answer the access token request in time.")
        {
        }
    }
}
