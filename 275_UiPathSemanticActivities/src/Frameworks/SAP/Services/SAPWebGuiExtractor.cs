/*
 * Adjusts elements extracted from SAP Web GUI pages and hands table extraction to a helper. After
 * the base extractor's element update, checkboxes and radio buttons get a label reference and a
 * selection state. Framework-detected input elements then copy their type, value and state onto an
 * enclosing framework form field. A form field with no placeholder has it filled from the column
 * tooltip, read in one batched driver call. Table elements are passed one at a time to a
 * SAPWebGuiTableExtraction that uses the same driver service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Semantic.Activities.Extensions;
using UiPath.Semantic.Activities.Frameworks.SAP.Models;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services;
using UiPath.Semantic.Activities.Services.Js;
using UiPath.UIAutomationNext.Contracts;
using UiPath.UIAutomationNext.Enums;
using UiPath.UIAutomationNext.Extensions;
using UiPath.UIAutomationNext.Models;
using UiPath.UIAutomationNext.Logger;

namespace UiPath.Semantic.Activities.Frameworks.SAP.Services;

internal class SAPWebGuiExtractor : SAPBaseExtractor
{
    private readonly SAPWebGuiTableExtraction _tableExtractor;
    
    public SAPWebGuiExtractor(IDriverService driverService, ITaggedLoggerFactory loggerFactory)
        : base(driverService, loggerFactory)
    {
        _tableExtractor = new SAPWebGuiTableExtraction(driverService);
    }

    /// <summary>
    /// Selected is set on checkboxes and radio buttons before UpdateTableElementsAsync copies
    /// Selected from input elements to form fields, so any of them that counts as an input element
    /// passes on the value computed here.
    /// </summary>
    protected override async Task PostProcessElementUpdate(DOMCache cache, WebElementData[] elements, CancellationToken token)
    {
        UpdateCheckboxElements(elements.Where(c => c.ElementType == UIElementType.CheckBox));
        UpdateRadioButtonElements(elements.Where(c => c.ElementType == UIElementType.RadioButton));
        await UpdateTableElementsAsync(cache, elements);
    }

    /// <summary>
    /// Tables are processed one after another, each awaited before the next starts.
    /// </summary>
    public override async Task ExtractTablesAsync(DOMCache cache, WebElementData[] elements, bool isSource, SapMatchData matchData, CancellationToken token)
    {
        var tables = elements.Where(e => e.ElementType == UIElementType.Table).ToList();

        foreach (var table in tables)
        {
            await _tableExtractor.ExtractTables(cache, matchData, table, token);
        }
    }

    /// <summary>
    /// Each framework-typed input element hands its type, date/time kind, value, text and selection
    /// to its nearest framework form-field ancestor found by TryGetParent, and that ancestor is
    /// made visible. Form fields with a blank placeholder and a driver node are collected so all
    /// tooltips come from one batched call.
    /// </summary>
    private async Task UpdateTableElementsAsync(DOMCache cache, IEnumerable<WebElementData> elements)
    {
        var toUpdatePlaceholder = new List<WebElementData>();
        elements.Where(el => el.ElementType.IsInputElement() && el.ElementTypeSource.IsFrameworkBased())
            .ForEach(el =>
            {
                if (cache.TryGetParent(el, 
                        e => e.ElementType == UIElementType.FormField && e.ElementTypeSource.IsFrameworkBased(),
                        out var formField))
                {
                    formField.Hidden = 0;
                    formField.ElementType = el.ElementType;
                    formField.DateTimeType = el.DateTimeType;
                    formField.DateTimeComponentType = el.DateTimeComponentType;
                    formField.ElementTypeSource = ElementTypeSource.Framework;
                    formField.FrameworkVariant = 2;
                    formField.InputValue = el.InputValue;
                    formField.InnerText = el.InnerText;
                    formField.Selected = el.Selected;

                    if (string.IsNullOrWhiteSpace(formField.Placeholder) && formField.Node is not null)
                    {
                        toUpdatePlaceholder.Add(formField);
                    }
                }
            });

        // A node with no entry in the returned dictionary keeps its placeholder unchanged.
        var attributeValues = await DriverService.GetAttributeAsync<string>(toUpdatePlaceholder.Select(e => e.Node), UiNodeAttribute.SAPWebColumnTooltip);
        toUpdatePlaceholder.ForEach(e =>
        {
            if (attributeValues.TryGetValue(e.Node, out var tooltip))
            {
                e.Placeholder = tooltip;
            }
        });
    }

    private void UpdateRadioButtonElements(IEnumerable<WebElementData> elements)
    {
        elements.ForEach(el =>
        {
            // The label id is derived from the element id, e.g. id "abc" gives "abc-txt".
            el.AriaLabelledBy = el.Id + "-txt";
            // Both tests are needed: an element whose class matches "unchecked" counts as
            // unselected even if "checked" also matches, one matching only "checked" gives 1, and
            // one matching neither gives 0.
            bool isSelected = !el.ClassContains("unchecked") && el.ClassContains("checked");
            el.Selected = isSelected ? 1 : 0;
        });
    }

    private void UpdateCheckboxElements(IEnumerable<WebElementData> elements)
    {
        elements.ForEach(el =>
        {
            el.AriaLabelledBy = el.Id + "-txt";
            // Unlike radio buttons, checkbox state is read from the driver, with one synchronous
            // call per element.
            bool isChecked = DriverService.GetAttribute<bool>(el.Node, UiNodeAttribute.Checked);
            el.Selected = isChecked ? 1 : 0;
        });
    }
}
