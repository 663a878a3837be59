using System.Collections.Generic;
using System.Linq;
using UiPath.Studio.Activities.Api;
using UiPath.Studio.Plugin.Workflow.ActivityBinding;
using UiPath.Studio.Plugin.Workflow.ActivityBinding.Views;
using UiPath.Studio.Plugin.Workflow.Extensions;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Activities.Contracts.Services;

namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.ExpressionPopupButton
{
    public class SaveForLaterMenuFactory : BaseExpressionMenuFactory
    {
        public SaveForLaterMenuFactory(IMenuFactoryServices factoryServices, IExpressionEditorWrapper editor, IExpressionMenuItemCallbacks callbacks, IMenuFactoryContext context)
            : base(factoryServices, editor, callbacks, context)
        { }


        public override IEnumerable<NestedMenuItem> CreateMenuItems()
        {
            // Allow to disable this menu item, when we do not want to show SaveForLater as an option (ActivityBinding.FromExpressionEditor) 
            if (!Context.Options.ShowSaveForLater)
            {
                yield break;
            }

            // We don't want to show "Save for later" if we're not in a ModelEditor (but in a port feature test for example)
            if (Context.ExpressionContext == null)
            {
                yield break;
            }

            // An unset property offers creating a new binding. A set property offers renaming only
            // when its current expression still previews as an existing binding; otherwise no item
            // is shown.
            if (!Context.TargetProperty.IsSet)
            {
                // The view model is built once, when the item is created, and is reused on every
                // execution of the command.
                var vm = new SaveForLaterViewModel(Context.ExpressionContext, this.Services.ActivityBindingService,
                    this.Services.CommandFactory, Context.TargetProperty);
                // We don't have a Binding
                yield return new NestedMenuItem
                {
                    Label = LocalizationResources.strings.SaveForLater,
                    Command = this.Services.CommandFactory.CreateCommand(() => OpenBindingNameView(vm)),
                    IconBrush = this.Services.IconsService.GetBrushFromKey("SaveForLaterIcon")
                };
            }
            else if (this.Services.ActivityBindingService.GetBindingPreview(Context.ExpressionContext, this.Services.ExpressionService.GetTokenizedExpression(Context.TargetProperty.GetExpressionString(), null, Context.TargetProperty.GetExpressionType()?.AssemblyQualifiedName)) != null)
            {
                var vm = new RenameBindingViewModel(this.Services.ExpressionService, Context.ExpressionContext, this.Services.CommandFactory,
                this.Services.ActivityBindingService, Context.TargetProperty, this.Services.MessageBoxService);
                // We have a binding and the active text is as it was when we created  the binding
                // Allow renaming the binding.
                yield return new NestedMenuItem
                {
                    Label = LocalizationResources.strings.RenameBinding,
                    Command = this.Services.CommandFactory.CreateCommand(() => OpenBindingNameView(vm)),
                    IconBrush = this.Services.IconsService.GetBrushFromKey("SaveForLaterIcon")
                };
            }
        }

        /// <summary>
        /// This factory contributes menu items only, never autocomplete options.
        /// </summary>
        public override IEnumerable<AutoCompleteOption> CreateAutoCompleteOptions(string variableName, string memberName, string memberArgument)
        {
            return Enumerable.Empty<AutoCompleteOption>();
        }

        private void OpenBindingNameView(BindingNameBaseViewModel vm)
        {
            this.Services.WindowFactory.ShowDialog<SaveForLaterView>(vm);
        }
    }
}
