/*
 * A serializable NotSupportedException subtype that carries only a message.
 */
namespace UiPath.Excel.Activities.Design.Services.Helpers
{
    [System.Serializable]
    public class ContextNotSupportedException : System.NotSupportedException
    {
        public ContextNotSupportedException(string message) : base(message)
        {
        }
    }
}
