/*
 * Text helpers for typed data table generation. EscapeJson escapes strings for template output,
 * and GetSchemaJson sorts columns by name and then type so column order does not change the
 * result. The object hash joins idRef, the kind's name and a signature of that JSON with '|', and
 * two methods parse the table and row Scriban templates.
 */
using System.Data;
using Newtonsoft.Json;
using Scriban;
using Scriban.Parsing;
using UiPath.Studio.Workflow.Shared.JitCustomTypes.Utils;
using UiPath.StudioCommon.CustomEntities;

namespace UiPath.Studio.Plugin.Workflow.Widgets.JitCustomTypes.TypedDataTable.Helpers;

static class TypedDataTableUtils
{
  public static string EscapeJson(string json)
  {
    json = JsonConvert.ToString(json);

    //from string "some contents" returns some contents
    return json[1..^1];
  }

  public static string GetSchemaJson(IReadOnlyList<DataColumn> schema) =>
    JsonConvert.SerializeObject(schema
      .OrderBy(x => x.ColumnName)
      .ThenBy(x => x.DataType.FullName!)
      .Select(x => new { x.ColumnName, x.DataType.FullName })
      .ToArray());

  public static string GetTypedDataTableObjectHash(string idRef, Type kind, IReadOnlyList<DataColumn> schema)
    => idRef + '|' + kind.Name + '|' + JitAssemblyUtils.GetSignature(GetSchemaJson(schema));

  public static string GetTypeNameWithoutId(string s)
  {
    // Keeps letters only, so "Order_12" becomes "Order".
    return new string(s.Where(char.IsLetter).ToArray());
  }

    public static Template LoadLazyTypedDataTableTemplate() => Template.Parse(Templates.TypedDataTable);

  public static Template LoadLazyTypedDataRowTemplate() => Template.Parse(Templates.TypedDataRow);

}
