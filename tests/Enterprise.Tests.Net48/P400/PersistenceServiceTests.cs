extern alias P084;

using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using P084::UiPath.Semantic.Activities.Enums;
using P084::UiPath.Semantic.Activities.Models;
using UiPath.ClipboardAI.Services;
using Xunit;

namespace Enterprise.Tests.P400
{
    /// <summary>The user's matching of a source and destination, kept as JSON and found again by the two schemas' keys.</summary>
    public class PersistenceServiceTests
    {
        private readonly PersistenceService _persistence = new PersistenceService(null, null, null, null, null);
        private readonly Schema _source = Form("name-" + Guid.NewGuid(), "total");
        private readonly Schema _target = Form("customer-" + Guid.NewGuid(), "amount");

        [Fact]
        public async Task A_saved_matching_comes_back_for_the_same_schemas_with_its_transformation_and_only_the_pairs_they_still_hold()
        {
            var matching = new SchemaMatching
            {
                SourceSchema = _source,
                TargetSchema = _target,
                Mappings = new[]
                {
                    Pair(_source.PlainElements[0].Clone(transformation: "upper"), _target.PlainElements[0]),
                    Pair(_source.PlainElements[1], new SchemaElement("gone")),
                },
            };
            var path = await _persistence.SaveUserSchemaMatchingAsync(matching);
            try
            {
                var loaded = await _persistence.GetUserSchemaMatchingAsync(_source, _target);

                var mapping = Assert.Single(loaded.Mappings);
                Assert.Equal(_target.PlainElements[0].Key, mapping.TargetIdentifier);
                Assert.Equal("upper", mapping.SourceElement.Transformation);
                Assert.Equal(SchemaMatchingOrigin.Cached, loaded.Origin);
                Assert.Null(await _persistence.GetUserSchemaMatchingAsync(_target, _source));

                File.WriteAllText(path, "{ not json");
                Assert.Null(await _persistence.GetUserSchemaMatchingAsync(_source, _target));
            }
            finally
            {
                File.Delete(path);
            }
        }

        private static SchemaMatchingElement Pair(ISchemaElement source, ISchemaElement target) =>
            new SchemaMatchingElement { SourceElement = source, TargetElement = target };

        private static Schema Form(params string[] keys) => new Schema(DetectionType.Pdf, keys.Select(key => new SchemaElement(key)));
    }
}
