using System;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using UiPath.WebhookService.Migration;
using Xunit;

namespace Enterprise.Tests.P225
{
    public class UpdateConfigTests : IDisposable
    {
        private readonly string _dir = Directory.CreateTempSubdirectory("p225").FullName;
        private string WebConfig => Path.Combine(_dir, "web.config");
        private string AppSettings => Path.Combine(_dir, "appsettings.json");

        public void Dispose() => Directory.Delete(_dir, true);

        // The compiled entry point: the same Main that `dotnet run` starts.
        private static int RunProgram(params string[] args)
        {
            try
            {
                return (int)typeof(UpdateConfigurationOptions).Assembly.EntryPoint!.Invoke(null, new object[] { args })!;
            }
            catch (System.Reflection.TargetInvocationException e)
            {
                throw e.InnerException!;
            }
        }

        private void WriteWebConfig(string timeout) => File.WriteAllText(WebConfig, $@"<configuration><appSettings>
  <add key=""Webhooks.Requests.Timeout"" value=""{timeout}"" />
  <add key=""Webhooks.Requests.RetryAfter"" value=""5, 30,120"" />
  <add key=""Webhooks.Quotas.MaxPayloadSize"" value=""1024"" />
  <add key=""Webhooks.Quotas.MaxParallelRequests"" value=""8"" />
</appSettings></configuration>");

        [Fact]
        public void UpdateConfig_MovesTheFourSettingsAndKeepsExistingKeys()
        {
            WriteWebConfig("90");
            File.WriteAllText(AppSettings, @"{""Logging"":{""Level"":""Info""},""WebhookServiceConfig"":{""Keep"":1}}");

            Assert.Equal(0, RunProgram("update-config", "-w", WebConfig, "-a", AppSettings));

            var json = JObject.Parse(File.ReadAllText(AppSettings));
            var section = json["WebhookServiceConfig"]!;
            Assert.Equal("Info", (string)json["Logging"]!["Level"]!);
            Assert.Equal(1, (int)section["Keep"]!);
            Assert.Equal("00:01:30", (string)section["RequestTimeout"]!);
            Assert.Equal(new[] { "00:00:05", "00:00:30", "00:02:00" }, section["RetryAfter"]!.ToObject<string[]>());
            Assert.Equal(1024, (int)section["MaxPayloadSize"]!);
            Assert.Equal(8, (int)section["MaxParallelRequests"]!);
        }

        [Fact]
        public void UpdateConfig_MissingWebConfig_ThrowsBeforeTheJsonIsTouched()
        {
            const string original = @"{""A"":1}";
            File.WriteAllText(AppSettings, original);

            Assert.Throws<FileNotFoundException>(() => RunProgram("update-config", "-w", WebConfig, "-a", AppSettings));
            Assert.Equal(original, File.ReadAllText(AppSettings));
        }

        [Fact]
        public void UpdateConfig_MalformedNumber_FailsAndLeavesTheFileAsItWas()
        {
            WriteWebConfig("ninety");
            const string original = @"{""WebhookServiceConfig"":{""RequestTimeout"":""00:00:10""}}";
            File.WriteAllText(AppSettings, original);

            Assert.Throws<FormatException>(() => RunProgram("update-config", "-w", WebConfig, "-a", AppSettings));
            Assert.Equal(original, File.ReadAllText(AppSettings));
        }

        [Fact]
        public void UpdateConfig_ReadsAWebConfigWithADefaultNamespace()
        {
            File.WriteAllText(WebConfig, @"<configuration xmlns=""http://schemas.microsoft.com/.NetConfiguration/v2.0""><appSettings>
  <add key=""Webhooks.Quotas.MaxParallelRequests"" value=""8"" />
</appSettings></configuration>");
            File.WriteAllText(AppSettings, "{}");

            Assert.Equal(0, RunProgram("update-config", "-w", WebConfig, "-a", AppSettings));

            Assert.Equal(8, (int?)JObject.Parse(File.ReadAllText(AppSettings))["WebhookServiceConfig"]!["MaxParallelRequests"]);
        }
    }
}
