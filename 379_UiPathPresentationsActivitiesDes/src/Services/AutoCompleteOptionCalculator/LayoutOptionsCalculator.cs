/*
 * Offers the layouts of one slide master as autocomplete options. The constructor reads the master
 * name from the sibling property that the target property depends on as SlideMasterType.
 * GetOptions resolves that master and lists its layouts, all grouped under the master's name.
 */
using System;
using System.Activities.Presentation.Model;
using System.Collections.Generic;
using System.Linq;
using UiPath.Activities.Contracts.Services;
using UiPath.Presentations.Activities.Design.Services.Helpers;
using UiPath.Presentations.PresentationFile.Models;
using UiPath.Presentations.Extensions;
using UiPath.Shared.Activities.Business;

namespace UiPath.Presentations.Activities.Design.Services.AutoCompleteOptionCalculator
{
    internal class LayoutOptionsCalculator : IOptionsCalculator
    {
        private readonly IDesignTimePresentationFile _presentation;
        private readonly string _slideMasterName;
        private readonly BaseExpressionBuilder _expressionBuilder;

        public LayoutOptionsCalculator(IDesignTimePresentationFile presentation, ModelProperty property)
        {
            _presentation = presentation;
            _expressionBuilder = BaseExpressionBuilder.Create(DesignTimeHelpers.ExpressionLanguage);
            string slideMasterParameterName = property.GetDependsOnPropertyName("SlideMasterType").FirstOrDefault();
            property.Parent.TryGetModelPropertyValue(slideMasterParameterName, out _slideMasterName);
        }
        
        public IEnumerable<AutoCompleteOption> GetOptions()
        {
            var slideMasters = _presentation.NamedItems.GetSlideMastersNamedItems();
            // A default-master value selects the first master in the file; any other value must
            // equal a master's Name exactly.
            PresentationNamedItem master = _slideMasterName.IsDefaultSlideMaster() ? slideMasters.FirstOrDefault() : slideMasters.FirstOrDefault(x => x.Name == _slideMasterName);
            // No masters, or no matching name, leaves master null and stops with
            // ArgumentException.
            if (master == null)
            {
                throw new ArgumentException(Properties.UiPath_Presentations_Activities_Design.SlideMasterRequired);
            }

            // ToList builds the options once here rather than on each enumeration.
            return _presentation.NamedItems.GetLayoutsNamedItems(master.Name).Select(x => new PresentationAutoCompleteOption
                {
                    Expression = _expressionBuilder.ItemNameToValidSubExpression(x.Name),
                    Label = x.GetLabelWithNameAndType(),
                    GroupKey = master.Name,
                    IconBrushUri = PresentationsIconsMapper.GetIconFor(x)
                })
                .ToList();
        }
    }
}
