using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using UiPath.Service.Core.Utils;

namespace UiPath.Service.Orchestrator.Clients
{
    /// <summary>What a server hands a signed-in user to connect the robot: its machine key and address.</summary>
    public class EnrollmentData
    {
        public string LicenseKey { get; set; }

        public string OrchestratorUrl { get; set; }
    }

    public static class OrchestratorEnrollment
    {
        /// <summary>Asks the server (through the user's signed-in client) for the robot's connection data.</summary>
        public static async Task<EnrollmentData> GetEnrollmentDataAsync(HttpClient client, string url, CancellationToken ct = default)
        {
            using var response = await client.GetAsync(url, ct).MustSucceed();
            return JsonConvert.DeserializeObject<EnrollmentData>(await response.Content.ReadAsStringAsync(ct));
        }
    }
}
