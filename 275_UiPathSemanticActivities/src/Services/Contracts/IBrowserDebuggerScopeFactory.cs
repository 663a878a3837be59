/*
 * Creates BrowserDebuggerScope objects; callers get scopes through this contract.
 */
namespace UiPath.Semantic.Activities.Services.Contracts
{
    internal interface IBrowserDebuggerScopeFactory
    {
        BrowserDebuggerScope CreateScope();
    }
}
