/*
 * Designer view model for writing a credential. It hides the asset name and keeps exactly one of
 * the plain Password or the SecurePassword field visible and required. The user switches between
 * the two password fields through menu actions. Each switch clears the field being hidden, so only
 * one password form is ever kept.
 */
using Microsoft.Extensions.DependencyInjection;
using System.Activities;
using System.Activities.DesignViewModels;
using System.Activities.ViewModels;
using System.Activities.ViewModels.Interfaces;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Security;
using System.Threading.Tasks;
using UiPath.Activities.System.Properties;
using UiPath.Core.Activities.Storage;
using UiPath.Core.Activities.Utilities;
using UiPath.Orchestrator.Client.Models;

namespace UiPath.Core.Activities
{
    internal class SetCredentialViewModel : BaseAssetViewModel
    {
        public DesignInArgument<string> UserName { get; set; }
        public DesignInArgument<string> Password { get; set; }
        public DesignInArgument<SecureString> SecurePassword { get; set; }

        public async override ValueTask InitializeAsync(IEnumerable<DisplayPropertyValue> activityProperties = null)
        {
            await base.InitializeAsync(activityProperties);

            // Hide properties from designer
            AssetName.IsVisible = false;

            // Picks the initial password field before the menu actions are attached.
            InitializePasswordFields();

            // Resulting order: FolderPath 1, CredentialName 2, UserName 3, Password 4,
            // SecurePassword 5, TimeoutMS 6, ContinueOnError 7.
            int currentPropertyOrder = 1;

            // Modify browsable properties order
            FolderPath.OrderIndex = currentPropertyOrder++;
            CredentialName.OrderIndex = currentPropertyOrder++;
            UserName.OrderIndex = currentPropertyOrder++;
            Password.OrderIndex = currentPropertyOrder++;
            SecurePassword.OrderIndex = currentPropertyOrder++;
            TimeoutMS.OrderIndex = currentPropertyOrder++;
            ContinueOnError.OrderIndex = currentPropertyOrder++;

            var showPasswordText = new MenuAction
            {
                DisplayName = UiPath_System_Activities.CredentialNamePasswordMenuAction,
                Handler = _ => TogglePasswordType(Password, SecurePassword),
            };

            var showSecurePasswordText = new MenuAction
            {
                DisplayName = UiPath_System_Activities.CredentialNameSecurePasswordMenuAction,
                Handler = _ => TogglePasswordType(SecurePassword, Password),
            };

            // Each field gets the action that switches to the other one: Password offers
            // SecurePassword, and SecurePassword offers Password.
            Password.AddMenuAction(showSecurePasswordText);
            SecurePassword.AddMenuAction(showPasswordText);
        }

        /// <summary>
        /// Shows and requires the first property, then hides the second, stops requiring it and
        /// clears its value, so any text entered there is lost. It returns a completed task to
        /// match the menu-action handler signature.
        /// </summary>
        private static Task TogglePasswordType<T1, T2>(T1 propertyToShow, T2 propertyToHide) where T1 : DesignProperty where T2 : DesignProperty
        {
            propertyToShow.IsVisible = true;
            propertyToShow.IsRequired = true;

            propertyToHide.IsVisible = false;
            propertyToHide.IsRequired = false;

            propertyToHide.Value = null;

            return System.Threading.Tasks.Task.CompletedTask;
        }

        private void InitializePasswordFields()
        {
            // An existing SecurePassword value keeps the secure field. Otherwise, including when
            // neither field has a value, the plain Password field is shown.
            if (SecurePassword.Value != null)
            {
                TogglePasswordType(SecurePassword, Password);
            }
            else
            {
                TogglePasswordType(Password, SecurePassword);
            }
        }
    }
}
