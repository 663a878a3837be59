using System.Security.Cryptography;

namespace UiPath.TestManager.Provisioner.Cli.Services;

/// <summary>
/// Client secrets from a cryptographic random generator.
/// </summary>
public static class PasswordGenerator
{
    private const string Characters = "abcdefghijkmnopqrstuvwxyzABCDEFGHJKLMNPQRSTUVWXYZ23456789";

    public static string GenerateRandomPassword(int length) => RandomNumberGenerator.GetString(Characters, length);
}
