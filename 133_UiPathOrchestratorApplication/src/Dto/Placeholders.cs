namespace UiPath.Orchestrator.Application.Dto;

/// <summary>
/// What a response shows in place of a stored secret; sent back unchanged, it keeps the secret.
/// </summary>
public static class Placeholders
{
    public static readonly string PasswordPlaceholder = new('•', 20);
}
