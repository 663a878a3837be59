/*
 * Test case as returned by the server; ToTestcase copies Objkey into the model's Key.
 */
namespace UiPath.Studio.TMHApi.V1.DataContracts
{
    using Newtonsoft.Json;

    [System.Obsolete("Will be removed in 21.4.")]
    internal class TestcaseResponse
    {
        public string Id { get; set; }
        public string Objkey { get; set; }
        public string Name { get; set; }
    }
}
