/*
 * Builds a two-level autocomplete list for properties that pick an item on a slide: one parent
 * entry per slide, holding that slide's matching items as children. Subclasses decide which named
 * items qualify through GetCorrespondingNamedItems. The constructor reads the currently selected
 * slide from the sibling property that the target property depends on, and GetOptions puts that
 * slide's group first. Each child also carries a slide-index option linked under that sibling
 * property's name.
 */
using System;
using System.Activities.Presentation.Model;
using System.Collections.Generic;
using System.Linq;
using UiPath.Activities.Contracts.Services;
using UiPath.Presentations.Activities.Design.Services.Helpers;
using UiPath.Presentations.PresentationFile.Models;
using UiPath.Shared.Activities.Business;
using UiPath.Shared.Activities.Design;

namespace UiPath.Presentations.Activities.Design.Services.AutoCompleteOptionCalculator
{
    internal abstract class BasePerSlideOptionsCalculator : IOptionsCalculator
    {
        private readonly IDesignTimePresentationFile _presentation;
        private readonly BaseExpressionBuilder _expressionBuilder;
        private readonly int _slideIndex;
        private readonly string _slideMasterPropertyName;

        protected BasePerSlideOptionsCalculator(IDesignTimePresentationFile presentation, ModelProperty property)
        {
            _presentation = presentation;
            _expressionBuilder = BaseExpressionBuilder.Create(DesignTimeHelpers.ExpressionLanguage);
            // The target property must declare a dependency for SlideType; without one the
            // constructor throws ArgumentException.
            _slideMasterPropertyName = property.GetDependsOnPropertyName("SlideType")?.FirstOrDefault() 
                                       ?? throw new ArgumentException(nameof(property));
            // If the sibling value cannot be read, _slideIndex holds whatever the call leaves in
            // it, and GetOptions treats that as the current slide.
            property.Parent.TryGetModelPropertyValue(_slideMasterPropertyName, out _slideIndex);
        }

        public IEnumerable<AutoCompleteOption> GetOptions()
        {
            var slides = _presentation.NamedItems.GetSlideNamedItems().ToList();
            var correspondingItems = GetCorrespondingNamedItems(_presentation).ToList();
            
            
            // Worked example: with _slideIndex 2 and items on slides 1, 2 and 3, the slide-2 group
            // comes first, then slides 1 and 3 in ascending order.
            var onSlide = correspondingItems.Where(x => x.SlideIndex == _slideIndex);
            var onSlideProcess = GetOptionsFromNamedItems(onSlide, slides);

            var offSlide = correspondingItems.Where(x => x.SlideIndex != _slideIndex).OrderBy(x => x.SlideIndex);
            var offSlideProcess = GetOptionsFromNamedItems(offSlide, slides);
            
            return onSlideProcess.Union(offSlideProcess);
        }

        protected abstract IEnumerable<PresentationNamedItem> GetCorrespondingNamedItems(IDesignTimePresentationFile presentation);

        /// <summary>
        /// Creates one absolute int option whose expression is the slide index text and links it to
        /// every child under the slide property's name; the same list is returned, changed in
        /// place.
        /// </summary>
        private IEnumerable<AutoCompleteOption> AddSlideIndexAssociatedOption(string slideIndex, List<PresentationAutoCompleteOption> existingOptions)
        {
            AutoCompleteOption slideIndexOption = new AutoCompleteOption
            {
                Expression = slideIndex,
                ExpressionType = typeof(int),
                IsAbsolute = true
            };
            foreach (PresentationAutoCompleteOption existingOption in existingOptions)
            {
                existingOption.AssociateAutoCompleteOption(_slideMasterPropertyName, slideIndexOption);
            }
            return existingOptions;
        }

        /// <summary>
        /// Groups items by slide index as a string; each group becomes a parent labelled after its
        /// slide, so every item's index must appear in slides or First throws
        /// InvalidOperationException. The query is lazy and is rebuilt on each enumeration.
        /// </summary>
        private IEnumerable<AutoCompleteOption> GetOptionsFromNamedItems(IEnumerable<PresentationNamedItem> items, IEnumerable<PresentationNamedItem> slides)
        {
            return items.Select(x => new PresentationAutoCompleteOption
                {
                    Expression = _expressionBuilder.ItemNameToValidSubExpression(x.Name), Label = x.GetLabelWithNameAndType(), GroupKey = x.SlideIndex.ToString(), IconBrushUri = PresentationsIconsMapper.GetIconFor(x)
                })
                .GroupBy(x => x.GroupKey)
                .ToDictionary(x => x.Key, x => x.ToList())
                .Select(x => new PresentationAutoCompleteOption
                {
                    Label = slides.First(s => s.SlideIndex.ToString() == x.Key).GetLabelWithNameAndType(), Children = AddSlideIndexAssociatedOption(x.Key, x.Value),
                    IconBrushUri = PresentationsIconsMapper.GetIconFor(PresentationNamedItemType.Slide)
                });
        }
    }
}
