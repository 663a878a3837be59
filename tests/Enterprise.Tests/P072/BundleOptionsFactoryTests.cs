using System;
using System.Activities.DesignViewModels;
using System.Activities.ViewModels.Interfaces;
using System.Activities.ViewModels.Services.EntitiesBundleFactory;
using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace Enterprise.Tests.P072
{
    public class BundleOptionsFactoryTests
    {
        private static readonly IBundleOptionsFactory Factory = BundleOptionsFactory.Instance;

        private static string Describe(EntitiesBundle bundle) =>
            string.Join(" | ", bundle.Types.OrderBy(t => t.Name).Select(t => t.Name + ": " + string.Join(", ",
                t.Properties.Select(p => p.Name + "=" + (p.Type.DefinitionName ?? p.Type.ClrType.Name) + (p.IsCollection ? "[]" : "")))));

        private static BundleOptionsFactoryParameters Json(string name) => new BundleOptionsFactoryParameters(name, JsonSourceTypes.Json);

        [Fact]
        public async Task A_json_sample_becomes_a_type_per_object()
        {
            var options = Factory.FromString("{\"name\":\"Ann\",\"age\":3,\"address\":{\"city\":\"X\"},\"tags\":[\"a\",\"b\"]}", Json("Person"));

            Assert.Equal("Person", options.BundleName);
            Assert.Equal("address: city=String | Person: name=String, age=Nullable`1, address=address, tags=String[]", Describe(await options.CreateBundle()));
        }

        [Fact]
        public async Task A_json_schema_becomes_a_type()
        {
            var schema = "{\"type\":\"object\",\"properties\":{\"id\":{\"type\":\"integer\"},\"items\":{\"type\":\"array\",\"items\":{\"type\":\"number\"}}}}";
            var options = Factory.FromString(schema, new BundleOptionsFactoryParameters("Order", JsonSourceTypes.JsonSchema));

            Assert.Equal("Order: id=Int32, items=Double[]", Describe(await options.CreateBundle()));
        }

        [Fact]
        public async Task A_complex_schema_resolves_references_and_cuts_cycles()
        {
            var schema = "{\"type\":\"object\",\"definitions\":{\"node\":{\"type\":\"object\",\"properties\":{\"label\":{\"type\":\"string\"},\"next\":{\"$ref\":\"#/definitions/node\"}}}},"
                + "\"properties\":{\"head\":{\"$ref\":\"#/definitions/node\"},\"count\":{\"type\":\"integer\"}}}";
            var options = Factory.FromString(schema, new BundleOptionsFactoryParameters("List", JsonSourceTypes.ComplexJsonSchema));

            // The self reference inside node is cut to an untyped value.
            Assert.Equal("List: count=Nullable`1, head=node | node: label=String, next=Object", Describe(await options.CreateBundle()));
        }

        [Fact]
        public void The_hash_follows_the_shape_not_the_values()
        {
            Assert.Equal(Factory.FromString("{\"name\":\"Ann\"}", Json("Person")).Hash, Factory.FromString("{\"name\":\"Bob\"}", Json("Person")).Hash);
            Assert.NotEqual(Factory.FromString("{\"name\":\"Ann\"}", Json("Person")).Hash, Factory.FromString("{\"name\":1}", Json("Person")).Hash);
        }

        [Fact]
        public void Bad_input_is_refused_with_the_reason()
        {
            Assert.Equal("The root element must not be empty.", Assert.Throws<FormatException>(() => Factory.FromString("{}", Json("Person"))).Message);
            Assert.StartsWith("Name '1Person' is not valid", Assert.Throws<ArgumentException>(() => Factory.FromString("{\"a\":1}", Json("1Person"))).Message);
            Assert.Throws<FormatException>(() => Factory.FromString("{\"a\":", Json("Person")));
            Assert.Contains("a[0]", Assert.Throws<FormatException>(() => Factory.FromString("{\"a\":[[1]]}", Json("Person"))).Message);
            Assert.Throws<ArgumentException>(() => Factory.FromString("{\"a\":1}", new BundleOptionsFactoryParameters("Person", "Xml")));
        }
    }
}
