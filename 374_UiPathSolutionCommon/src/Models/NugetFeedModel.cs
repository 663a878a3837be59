/*
 * Groups a NuGet feed URL with its access token and API key as one record.
 */
namespace UiPath.Solution.Common.Models;

public record NugetFeedModel (string Url, string AccessToken, string ApiKey);
