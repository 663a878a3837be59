using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UiPath.ResourceCatalogService.Client.Models;
using UiPath.ResourceCatalogService.Core;
using Xunit;

namespace Enterprise.Tests.P251;

public class ClientModelsTests
{
    [Fact]
    public void Models_use_the_fixed_json_names_and_leave_absent_fields_null()
    {
        var key = Guid.NewGuid();
        var body = JObject.Parse(JsonConvert.SerializeObject(new LabelDeleteModel(new Guid?[] { key }, TagType.Value)));
        Assert.Equal(key, (Guid)body["identifiers"]![0]!);
        Assert.Equal((int)TagType.Value, (int)body["type"]!);

        var page = JsonConvert.DeserializeObject<FolderHierarchyDtoPageResultDto>(
            $$"""{"pageItems":[{"key":"{{key}}","fullyQualifiedName":"A/B","folderType":1}]}""")!;
        var folder = Assert.Single(page.PageItems);
        Assert.Equal(key, folder.Key);
        Assert.Equal("A/B", folder.FullyQualifiedName);
        Assert.Equal(FolderType.Personal, folder.FolderType);
        Assert.Null(folder.ParentKey);
        Assert.Null(folder.HasChildren);
        Assert.Null(page.Count);
    }
}
