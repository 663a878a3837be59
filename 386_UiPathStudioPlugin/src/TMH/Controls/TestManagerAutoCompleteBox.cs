/*
 * An auto-complete box that shows Testcase and Project items through their ToFormattedString text.
 * Null and any other item type use the base control's conversion.
 */
using System.Windows;
using ActiproSoftware.Windows.Controls.Editors;
using UiPath.Studio.Plugin.TMH.Utils;
using UiPath.Studio.TMHApi.Models;

namespace UiPath.Studio.Plugin.TMH.Controls
{
    using Project = UiPath.Studio.TMHApi.Models.Project;

    public class TestManagerAutoCompleteBox : AutoCompleteBox
    {
        protected override string ConvertToString(object itemToConvert)
        {
            if (itemToConvert == null)
            {
                return base.ConvertToString(itemToConvert);
            }

            return itemToConvert switch
            {
                Testcase testcase => testcase.ToFormattedString(),
                Project project => project.ToFormattedString(),
                _ => base.ConvertToString(itemToConvert)
            };
        }
    }
}
