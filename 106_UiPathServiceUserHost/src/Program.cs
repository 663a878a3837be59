using Microsoft.Extensions.Hosting;

namespace UiPath.Service.UserHost
{
    /// <summary>The user's host: serves the user's robot services on its pipes until Ctrl+C.</summary>
    public static class Program
    {
        public static IHostBuilder CreateHostBuilder(string[] args) =>
            Host.CreateDefaultBuilder(args).ConfigureServices(services => services.AddUserHostServices());

        public static void Main(string[] args) => CreateHostBuilder(args).Build().Run();
    }
}
