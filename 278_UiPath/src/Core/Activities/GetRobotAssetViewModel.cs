/*
 * Designer view model for reading an asset, where the single stored out argument is Value but the
 * user edits it through a typed Text, Integer or Bool out argument when the asset type is known.
 * Initialization orders the properties and, when Value is already bound to a string, int or bool
 * argument, moves it into the matching typed property and shows only that one. Rules react to
 * edits: changing AssetName looks up the asset type and switches which output is visible, and
 * changing a typed output copies its value back into Value. _assetType is shared state, written by
 * the asset-name rule and read by the value rule.
 */
using Microsoft.Extensions.DependencyInjection;
using System.Activities;
using System.Activities.DesignViewModels;
using System.Activities.ViewModels;
using System.Activities.ViewModels.Interfaces;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Net.Http;
using System.Threading.Tasks;
using UiPath.Activities.System.Properties;
using UiPath.Core.Activities.Storage;
using UiPath.Core.Activities.Utilities;
using UiPath.Orchestrator.Client.Models;
using UiPath.Shared.Activities;

namespace UiPath.Core.Activities
{
    internal class GetRobotAssetViewModel : BaseAssetViewModel
    {
        /// <summary>
        /// Null means the asset type is unknown; in that case UpdateOutValue leaves Value
        /// untouched.
        /// </summary>
        private AssetDtoValueType? _assetType;

        public GetRobotAssetViewModel(IDesignServices services) : base(services)
        {
            ;
        }

        public DesignOutArgument Value { get; set; }
        public DesignProperty<CacheStrategyEnum> CacheStrategy { get; set; }
        public DesignOutArgument<string> TextValue { get; set; }
        public DesignOutArgument<int> IntegerValue { get; set; }
        public DesignOutArgument<bool> BoolValue { get; set; }

        public async override ValueTask InitializeAsync(IEnumerable<DisplayPropertyValue> activityProperties = null)
        {
            await base.InitializeAsync(activityProperties);

            // Credential-related and error-handling options are hidden for this activity.
            CredentialName.IsVisible = false;
            ContinueOnError.IsVisible = false;

            // Indices start at 1 and are consumed by the sorted GetBrowsablePropertiesAsync:
            // FolderPath 1, AssetName 2, TimeoutMS 3, Value 4, TextValue 5, IntegerValue 6,
            // BoolValue 7.
            int currentPropertyOrder = 1;

            FolderPath.OrderIndex = currentPropertyOrder++;
            AssetName.OrderIndex = currentPropertyOrder++;
            TimeoutMS.OrderIndex = currentPropertyOrder++;
            Value.OrderIndex = currentPropertyOrder++;
            TextValue.OrderIndex = currentPropertyOrder++;
            IntegerValue.OrderIndex = currentPropertyOrder++;
            BoolValue.OrderIndex = currentPropertyOrder++;

            // Runs after ordering, so the typed properties copy Value's labels and start out
            // hidden before any bound argument is routed into them.
            ConfigureTypedValues();
        }

        protected override void InitializeRules()
        {
            base.InitializeRules();

            Rule(nameof(UpdateOutValue), UpdateOutValue);

            // Any edit to a typed output reruns UpdateOutValue, which keeps Value in step with
            // what the user entered.
            RegisterDependency(TextValue, "Value", nameof(UpdateOutValue));
            RegisterDependency(IntegerValue, "Value", nameof(UpdateOutValue));
            RegisterDependency(BoolValue, "Value", nameof(UpdateOutValue));

            Rule(nameof(UpdateDesignOutArguments), UpdateDesignOutArguments);
            // Editing the asset name reruns the type lookup and swaps the visible output control.
            RegisterDependency(AssetName, "Value", nameof(UpdateDesignOutArguments));
        }

        private void ConfigureTypedValues()
        {
            // The typed properties take Value's name, tooltip, category and required state, so
            // switching between them looks like a single field to the user.
            CopyDesignPropertyUIAttributes(Value, TextValue);
            CopyDesignPropertyUIAttributes(Value, IntegerValue);
            CopyDesignPropertyUIAttributes(Value, BoolValue);

            TextValue.IsVisible = false;
            IntegerValue.IsVisible = false;
            BoolValue.IsVisible = false;

            // With nothing bound, all typed outputs stay hidden and Value stays as it was.
            if (Value.Value != null)
            {
                var valueType = Value.Value.ArgumentType;

                // Example: an existing OutArgument<string> goes into TextValue, Value is hidden
                // and TextValue is shown. Argument types other than string, int and bool leave
                // Value visible.
                if (valueType == typeof(string))
                {
                    TextValue.Value = (OutArgument<string>)Value.Value;
                    Value.IsVisible = false;
                    TextValue.IsVisible = true;
                }
                else if (valueType == typeof(int))
                {
                    Value.IsVisible = false;
                    IntegerValue.Value = (OutArgument<int>)Value.Value;
                    Value.IsVisible = false;
                    IntegerValue.IsVisible = true;
                }
                else if (valueType == typeof(bool))
                {
                    BoolValue.Value = (OutArgument<bool>)Value.Value;
                    Value.IsVisible = false;
                    BoolValue.IsVisible = true;
                }
            }
        }

        private void CopyDesignPropertyUIAttributes(DesignProperty src, DesignProperty dst)
        {
            dst.DisplayName = src.DisplayName;
            dst.Tooltip = src.Tooltip;
            dst.DisplayName = src.DisplayName;
            dst.Category = src.Category;
            dst.IsPrincipal = src.IsPrincipal;
            dst.IsRequired = src.IsRequired;
            dst.Category = src.Category;
        }

        private void UpdateDesignOutArguments()
        {
            // Only a literal asset name that can be read from the argument drives the lookup. For
            // an expression or an empty name, visibility stays as it was.
            if (AssetName.Value != null && AssetName.Value.TryGetInArgumentValue(out string assetName))
            {
                // Resolves the type from the asset data source; a null result leads to the generic
                // Value control below.
                _assetType = _assetNameDynamicDataSourceBuilder.GetAssetType(assetName);


                // Change Value control base on _assetType

                Value.IsVisible = false;
                // Hides every output first, so exactly one control is visible after the switch.
                TextValue.IsVisible = false;
                IntegerValue.IsVisible = false;
                BoolValue.IsVisible = false;

                if (_assetType == null)
                {
                    // Returns before UpdateOutValue, so an unknown type never overwrites Value.
                    Value.IsVisible = true;
                    return;
                }

                switch (_assetType)
                {
                    case AssetDtoValueType.Text:
                        TextValue.IsVisible = true;
                        break;
                    case AssetDtoValueType.Integer:
                        IntegerValue.IsVisible = true;
                        break;
                    case AssetDtoValueType.Bool:
                        BoolValue.IsVisible = true;
                        break;
                    default:
                        Value.IsVisible = true;
                        break;
                }

                // Copies the newly visible typed property into Value. Example: for an Integer
                // asset, IntegerValue is shown and Value.Value becomes IntegerValue.Value, which
                // is null if nothing was entered.
                UpdateOutValue();
            }
        }

        private void UpdateOutValue()
        {
            if (_assetType == null)
            {
                return;
            }

            // For any other asset type, Value is reassigned to itself and stays unchanged.
            Value.Value = _assetType switch
            {
                AssetDtoValueType.Text => TextValue.Value,
                AssetDtoValueType.Integer => IntegerValue.Value,
                AssetDtoValueType.Bool => BoolValue.Value,
                _ => Value.Value
            };
        }
    }
}
