/*
 * Connects a shell-side IPC proxy to a project endpoint by awaiting the proxy's Connect, and
 * nothing connects in the opposite direction.
 */
using System.Threading.Tasks;
using Moq;
using UiPath.CoreIpc;
using UiPath.Studio.Ipc.Shared;
using UiPath.Studio.Ipc.Shared.Interfaces;
using static Moq.It;

namespace UiPath.Studio.Tests.Common;
public static class TestIpcFactory
{
	public static async Task ConnectOneWay<TShell, TProject>(TShell shellEndpoint, TProject projectEndpoint)
		where TShell : class, IIpcProxy<TProject>
		where TProject : class
	{
		await shellEndpoint.Connect(projectEndpoint);
	}
}
