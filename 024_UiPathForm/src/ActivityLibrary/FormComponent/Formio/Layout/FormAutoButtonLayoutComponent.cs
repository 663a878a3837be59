/*
 * Lays out button components in a single-row form.io table, one cell per button, with a fixed
 * number of cells.
 */
using System.Collections.Generic;

namespace UiPath.Form.ActivityLibrary.FormComponent.Formio.Layout
{
    internal class FormAutoButtonLayoutComponent
    {
        private const int maxNumberOfAutoButton = 6;
        public string GetSchema(string label, string key, List<string> componentsJson)
        {
            string componentJsonString = string.Empty;
            // There are always six cells: with two buttons the row is [b0],[b1] followed by four
            // empty cells, and buttons past the sixth are dropped.
            for (int i = 0; i < maxNumberOfAutoButton; i++)
            {
                string data = "[]";
                if (i < componentsJson.Count)
                {
                    data = "[" + componentsJson[i]+ "]";
                }
                componentJsonString += "{\"components\": " + data + "},";
            }
            // Drops the trailing comma; the loop always adds six cells, so the string is never
            // empty.
            componentJsonString = componentJsonString.Remove(componentJsonString.Length - 1);
            return @"{""mask"": false,""customClass"": ""uipath-button-container"",""tableView"": true,""alwaysEnabled"": false,""type"": ""table"",""input"": false,""key"": """ + key + @""",""label"": """ + label + @""",""rows"": [[" + componentJsonString + @"]],""header"": [],""numRows"": 1,"+ @"""numCols"": "+maxNumberOfAutoButton+@","""+ @"reorder"": false,""customConditional"": """",""logic"": []}";
        }
    }
}
