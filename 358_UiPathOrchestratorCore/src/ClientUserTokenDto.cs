/// <summary>
/// Immutable pair of a user token and an optional lifetime in seconds.
/// </summary>
public record ClientUserTokenDto(string UserToken, int? ExpiresInSeconds);
