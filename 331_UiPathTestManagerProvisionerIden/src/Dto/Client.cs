namespace UiPath.TestManager.Provisioner.IdentityServer.Api.Dto;

/// <summary>
/// One OAuth client as the server returns it: the same fields that create and update send, so a
/// read client maps onto an update command whole.
/// </summary>
public class Client : BaseClientCommand
{
}
