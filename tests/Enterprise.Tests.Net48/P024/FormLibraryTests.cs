using System.Collections.Generic;
using System.Data;
using System.Linq;
using Newtonsoft.Json.Linq;
using UiPath.Form.ActivityLibrary;
using UiPath.Form.ActivityLibrary.Contracts.FormOptions;
using UiPath.Form.ActivityLibrary.FormComponent.Factory;
using UiPath.Form.ActivityLibrary.FormDesigner.Formio;
using Xunit;

namespace Enterprise.Tests.P024
{
    /// <summary>
    /// What of the form library loads under Mono: the designer's palette and the Form.io components
    /// that the schemas are built from. FormLibrary, the schema generator and the data helper have
    /// virtual members over System.Activities types, which Mono can't load: followed through the code.
    /// </summary>
    public class FormLibraryTests
    {
        [Fact]
        public void Designer_palette_keeps_only_the_chosen_controls_in_their_sections()
        {
            var builder = new FormIoDesignerConfigBuilder();

            var chosen = builder.Generate(new List<FormControls> { FormControls.Email, FormControls.Panel });
            Assert.Null(chosen.CustomBasic);
            Assert.Equal(new[] { "email" }, chosen.CustomAdvanced.Components.Keys);
            Assert.True(chosen.CustomAdvanced.Default);
            Assert.Equal(new[] { "panel" }, chosen.CustomLayout.Components.Keys);
            Assert.False(chosen.CustomLayout.Default);
            Assert.Null(chosen.CustomData);

            var json = JObject.Parse(builder.GenerateConfigJson(new FormDesignOptions()));
            Assert.Contains("textfield", json["builder"]["customBasic"]["components"].Select(c => ((JProperty)c).Name));
        }

        [Fact]
        public void Data_tables_become_grid_columns_and_classes_nested_panels_up_to_the_depth_limit()
        {
            var table = new DataTable();
            table.Columns.Add("Name", typeof(string));
            table.Columns.Add("Count", typeof(int));
            table.Columns.Add("Blob", typeof(byte[]));
            var columns = FormioComponentFactory.GetComponent(typeof(DataTable)).GetSchema(table, "Orders", "orders", true, 0);
            var parsed = JArray.Parse("[" + columns + "]");
            Assert.Equal(new[] { "Name", "Count" }, parsed.Select(c => (string)c["key"]));
            Assert.Equal(new[] { "textfield", "number" }, parsed.Select(c => (string)c["type"]));

            var entity = FormioComponentFactory.GetComponent(typeof(Order)).GetSchema(typeof(Order), "order", "order", false, 0);
            var panel = JObject.Parse(entity);
            var keys = panel.Descendants().OfType<JProperty>().Where(p => p.Name == "key").Select(p => (string)p.Value).ToList();
            Assert.Contains("Number", keys);
            Assert.Contains("Shipped", keys);
            Assert.Contains("City", keys);
            // Nesting stops past the allowed depth: "Next" nests twice (each a container in a
            // panel, both with its key), then the self-referencing chain ends.
            Assert.Equal(4, keys.Count(k => k == "Next"));
        }

        public class Address
        {
            public string City { get; set; }
        }

        public class Order
        {
            public int Number { get; set; }
            public bool Shipped { get; set; }
            public Address Address { get; set; }
            public Order Next { get; set; }
        }
    }
}
