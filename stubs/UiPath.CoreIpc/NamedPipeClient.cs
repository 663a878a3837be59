// Stand-in for the IPC library's client side: a proxy of a contract whose calls go, one JSON
// request line each, to the service host on a named pipe (see ClientProxy and ServiceHost for the lines).
namespace UiPath.CoreIpc.NamedPipe
{
    public static class NamedPipeClient
    {
        public static TContract CreateProxy<TContract>(NamedPipeSettings settings) where TContract : class =>
            ClientProxy.Create<TContract>(settings.PipeName, null, (int)settings.RequestTimeout.TotalMilliseconds);
    }
}
