/*
 * Carries out tutorial requests on open workflow designers. It locates an activity's visible area,
 * reads a property's text and category, converts a string argument to a literal, and focuses or
 * selects an activity. Each method resolves the designer from FindActivityArgs.WorkflowId through
 * the designer repository, then the model item from ActivityIdRef. A missing designer, item or
 * property leads to None, null, false or no change. Activity bounds come from the view service and
 * are clipped to the designer's bounds.
 */
using System;
using System.Activities;
using System.Activities.Expressions;
using System.Activities.Presentation.Model;
using System.Linq;
using System.Windows;
using UiPath.Studio.Plugin.Workflow.Extensions;
using UiPath.Studio.Plugin.Workflow.Services;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.WorkflowHandling.Wrappers;
using UiPath.Studio.Plugin.Workflow.Tutorial.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Tutorial.Services.Model;

namespace UiPath.Studio.Plugin.Workflow.Tutorial.Services
{
    internal class WorkflowTutorialService : MarshalByRefServiceBase, IWorkflowTutorialService
    {
        private readonly IDesignerRepository _designerRepository;
        private readonly IDesignerSelection _designerSelection;
        private readonly IWorkflowTutorialViewService _viewService;

        public WorkflowTutorialService(IDesignerRepository designerRepository, IWorkflowTutorialViewService viewService, IDesignerSelection designerSelection)
        {
            this._designerRepository = designerRepository;
            this._viewService = viewService;
            this._designerSelection = designerSelection;
        }

        public FindActivityResult FindActivity(FindActivityArgs args)
        {
            var designer = this._designerRepository.GetDesigner(args.WorkflowId);
            if (designer == null)
            {
                return FindActivityResult.None;
            }

            ModelItem element = designer.GetModelItemByIdRef(args.ActivityIdRef);
            if (element == null)
            {
                return FindActivityResult.None;
            }

            Rect? elementBounds = this._viewService.GetModelItemBounds(element);
            Rect? designerBounds = this._viewService.GetDesignerBounds(designer);

            // Either bounds may be missing, for example when the view service returns none.
            // Without both, no overlay can be placed.
            if (!elementBounds.HasValue || !designerBounds.HasValue)
            {
                return FindActivityResult.None;
            }

            if (!elementBounds.Value.IntersectsWith(designerBounds.Value))
            {
                // It's possible that these elements to have bounds but not be visible (ie: sequences expanded, but not visible). In this case, let's return None.
                return FindActivityResult.None;
            }

            // Use the intersected area, since part of the activity may also be offscreen.
            var resultBounds = elementBounds.Value;
            // Rect is a struct, so only the local copy is clipped. Example: an element at (0,300)
            // sized 200x150 inside a designer at (0,0) sized 800x400 yields (0,300) sized 200x100.
            resultBounds.Intersect(designerBounds.Value);

            return new FindActivityResult { Bounds = resultBounds };
        }

        public PropertyInfo GetActivityProperty(FindActivityArgs args, string propertyName)
        {
            // Through the null-conditional chain, a missing designer or item yields null just as a
            // missing property does.
            ModelProperty property = this.FindModelItem(args)?.Properties.Find(propertyName);
            if (property == null)
            {
                return null;
            }

            // Takes the first CategoryAttribute among the property's attributes, or null when
            // there is none.
            string propertyCategory = property.Attributes.OfType<System.ComponentModel.CategoryAttribute>()
                .FirstOrDefault()
                ?.Category;

            // ValueText is null whenever the computed value is not a plain string, such as an
            // argument object.
            return new PropertyInfo
            {
                ValueText = property.ComputedValue as string,
                Category = propertyCategory
            };
        }

        public void TryEnsureLiteral(FindActivityArgs args, string propertyName)
        {
            ModelProperty property = this.FindModelItem(args)?.Properties.Find(propertyName);
            if (property == null)
            {
                return;
            }

            // Only InArgument<string> values are changed; a missing value or any other type
            // returns untouched.
            var value = property.ComputedValue as InArgument<string>;
            if (value == null)
            {
                return;
            }

            // We're already literal (or not a string), no need to do anything.
            if (value.Expression is Literal<string>)
            {
                return;
            }

            // Expressions that do not expose their source text are left unchanged.
            string expression = (value.Expression as ITextExpression)?.ExpressionText;
            if (expression == null)
            {
                return;
            }

            expression = expression.Trim();
            // An expression already written as a quoted string, such as "Hello" with quotes at
            // both ends, is kept as it is.
            if (expression.StartsWith("\"") && expression.EndsWith("\""))
            {
                return;
            }

            // Strips quotes from either end. Text with an opening quote only, like "John, becomes
            // John, and unquoted text like John is set as the literal John.
            expression = expression.Trim('"');
            property.SetAsLiteral(expression);
        }

        public bool TryScrollIntoView(FindActivityArgs args, bool setAsSelectedItem = false)
        {
            var designer = this._designerRepository.GetDesigner(args.WorkflowId);
            if (designer == null)
            {
                return false;
            }

            ModelItem modelItem = designer.GetModelItemByIdRef(args.ActivityIdRef);
            if (modelItem == null)
            {
                return false;
            }

            // The item is focused whether or not it is also selected. Returning true means only
            // that the designer and item were found.
            this._designerSelection.Focus(modelItem);
            if (setAsSelectedItem)
            {
                // SelectOnly makes this item the only selection in its editing context.
                this._designerSelection.SelectOnly(modelItem.GetEditingContext(), modelItem);
            }

            return true;
        }

        private ModelItem FindModelItem(FindActivityArgs args)
        {
            var designer = this._designerRepository.GetDesigner(args.WorkflowId);
            // Returns null when the designer or the item is missing, which every caller treats as
            // "nothing to do".
            return designer?.GetModelItemByIdRef(args.ActivityIdRef);
        }
    }
}
