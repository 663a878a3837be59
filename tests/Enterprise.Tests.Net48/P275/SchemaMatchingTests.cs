extern alias P084;

using System;
using System.Drawing;
using System.Linq;
using P084::UiPath.Semantic.Activities.Enums;
using P084::UiPath.Semantic.Activities.Extensions;
using P084::UiPath.Semantic.Activities.Models;
using Xunit;

namespace Enterprise.Tests.P275
{
    /// <summary>Pairing a source form's elements with a target's: by index, by key, or key based both ways.</summary>
    public class SchemaMatchingTests
    {
        [Fact]
        public void CreateDirectMatching_PairsByIndexOrByKeyIgnoringCase()
        {
            var source = Form("Name", "City");
            var target = Form("city", "name");

            var byIndex = SchemaMatching.CreateDirectMatching(source, target);
            var byKey = SchemaMatching.CreateDirectMatching(source, Form("CITY", "Zip"), DirectMatchingType.ByKey);

            Assert.Equal(new[] { "Name>city", "City>name" }, byIndex.Mappings.Select(Pair));
            Assert.Equal(new[] { "Name>", "City>CITY" }, byKey.Mappings.Select(Pair));
            Assert.Equal(SchemaMatchingOrigin.Direct, byKey.Origin);
            Assert.Throws<ArgumentOutOfRangeException>(() => SchemaMatching.CreateDirectMatching(Form("a", "b", "c"), Form("a", "b")));
            Assert.Empty(SchemaMatching.CreateDirectMatching(source, Form()).Mappings);
        }

        [Fact]
        public void TryCreateDirectMatchingKeyBased_FollowsTheSideWhoseKeysAllExistOnTheOther()
        {
            var sourceDriven = SchemaMatching.TryCreateDirectMatchingKeyBased(Form("name"), Form("Zip", "NAME"));
            var targetDriven = SchemaMatching.TryCreateDirectMatchingKeyBased(Form("Name", "Zip"), Form("zip"));

            Assert.Equal(new[] { "name>NAME" }, sourceDriven.Mappings.Select(Pair));
            Assert.Equal(new[] { "Zip>zip" }, targetDriven.Mappings.Select(Pair));
            Assert.Null(SchemaMatching.TryCreateDirectMatchingKeyBased(Form("Name", "Zip"), Form("Zip", "City")));
        }

        [Fact]
        public void SourceSchema_ResetsThePrefetchCountOnlyForAnotherSchema()
        {
            var source = Form("a");
            var matching = SchemaMatching.CreateEmptyMatching(source, Form("a"));
            matching.PrefetchCount = 5;

            matching.SourceSchema = source;
            Assert.Equal(5, matching.PrefetchCount);
            matching.SourceSchema = Form("a");
            Assert.Equal(1, matching.PrefetchCount);
        }

        [Fact]
        public void GetUniqueKeys_SkipsASuffixAlreadyTaken()
        {
            var keys = new[] { new SchemaElementTable("A (1)"), new SchemaElementTable("A"), new SchemaElementTable("A") }.GetUniqueKeys().Keys;

            Assert.Equal(new[] { "A (1)", "A", "A (2)" }, keys);
        }

        private static string Pair(SchemaMatchingElement mapping) => mapping.SourceElement?.Key + ">" + mapping.TargetElement?.Key;

        /// <summary>A form whose fields stand one under the other, in the order given.</summary>
        internal static Schema Form(params string[] keys) => new Schema(DetectionType.Pdf,
            keys.Select((key, index) => new SchemaElement(key) { Value = key + "-value", Bounds = new Rectangle(10, 10 + index * 30, 100, 20) }),
            null);
    }
}
