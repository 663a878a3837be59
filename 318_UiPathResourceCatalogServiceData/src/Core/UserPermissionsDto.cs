namespace UiPath.ResourceCatalogService.Core;

/// <summary>
/// The permissions a user holds; FolderCode names the folder they hold them in.
/// </summary>
public class UserPermissionsDto
{
    public string FolderCode { get; set; }

    public List<string> Permissions { get; set; }
}
