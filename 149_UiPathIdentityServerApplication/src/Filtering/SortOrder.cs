namespace UiPath.IdentityServer.Application.Filtering
{
    public enum SortOrder
    {
        Asc,
        Desc,
    }
}
