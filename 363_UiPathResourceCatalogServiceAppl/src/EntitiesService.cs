namespace UiPath.ResourceCatalogService.Application;

/// <summary>
/// The catalog's entity service. None of its operations are in the sources; the folder service
/// logs under its name.
/// </summary>
public class EntitiesService
{
}
