using System;

namespace UiPath.Semantic.Activities.Services.Contracts
{
    /// <summary>
    /// Handles an error that reached the user flow: reports it and, when asked, shows it to the user.
    /// </summary>
    internal interface IExceptionService
    {
        void ProcessException(Exception ex, bool showException = true);
    }
}
