using System.Runtime.Serialization;
using UiPath.Studio.Plugin.Workflow.Utilities;
using Xunit;

namespace Enterprise.Tests.P194
{
    /// <summary>The plug-in's helpers under its jobs: the text form of copied data.</summary>
    public class C_UtilitiesTests
    {
        [Fact]
        public void Data_put_in_its_text_form_comes_back_whole_and_a_cut_or_foreign_text_gives_none()
        {
            var text = Base64SerializationHelper.Serialize(new Copied { Name = "Assign", Count = 2 });

            var back = Base64SerializationHelper.Deserialize<Copied>(text);

            Assert.StartsWith("UPTF", text);
            Assert.Equal(("Assign", 2), (back.Name, back.Count));
            Assert.Null(Base64SerializationHelper.Deserialize<Copied>(text.Substring(0, text.Length - 1)));
            Assert.Null(Base64SerializationHelper.Deserialize<Copied>("UPTF00000004!!!!"));
            Assert.False(Base64SerializationHelper.IsValidFormat("Assign"));
            Assert.Null(Base64SerializationHelper.Serialize<Copied>(null));
        }

        [DataContract]
        public class Copied
        {
            [DataMember] public string Name { get; set; }

            [DataMember] public int Count { get; set; }
        }
    }
}
