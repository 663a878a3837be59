namespace UiPath.Service.Core
{
    /// <summary>
    /// A robot of this machine as the server knows it.
    /// </summary>
    public interface IRobot
    {
        /// <summary>
        /// How the server names the robot in its calls.
        /// </summary>
        string Identifier();

        /// <summary>
        /// The cloud user the robot is signed in with; null for none.
        /// </summary>
        string CloudUserId => null;
    }
}
