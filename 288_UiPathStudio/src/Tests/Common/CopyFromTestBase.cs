/*
 * Generic xUnit test that a concrete subclass inherits to check that CopyFrom transfers every
 * serialized member.
 */
using Newtonsoft.Json;
using GenFu;
using Shouldly;
using UiPath.Studio.Contracts;
using Xunit;

namespace UiPath.Studio.Tests.Common
{
    public abstract class CopyFromTestBase<TImpl, TInterface>
        where TImpl : TInterface, new()
        where TInterface : ICopyFrom<TInterface>
    {
        [Fact]
        public void CopyFromCopiesAllMembers()
        {
            // GenFu fills the members with generated values, so a member that CopyFrom skips keeps
            // its default in the fresh target and shows up in the JSON difference.
            var original = GenFu.GenFu.New<TImpl>();
            var copies = new TImpl();
            copies.CopyFrom(original);

            var jsonSerializationSettings = new JsonSerializerSettings
            {
                NullValueHandling = NullValueHandling.Include
            };

            string jsonOrig = JsonConvert.SerializeObject(original, Formatting.Indented, jsonSerializationSettings);
            string jsonCopies = JsonConvert.SerializeObject(copies, Formatting.Indented, jsonSerializationSettings);

            jsonCopies.ShouldBe(jsonOrig);
        }
    }
}
