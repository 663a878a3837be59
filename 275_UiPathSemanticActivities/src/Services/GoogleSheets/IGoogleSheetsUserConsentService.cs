namespace UiPath.Semantic.Activities.Services.GoogleSheets;

/// <summary>
/// Asks the user to sign in with Google before a Google Sheets document is read or written; true when the user
/// agreed.
/// </summary>
internal interface IGoogleSheetsUserConsentService
{
    bool ShowSignInWithGoogleWindow();
}
