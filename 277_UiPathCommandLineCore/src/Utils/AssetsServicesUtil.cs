/*
 * Helpers for syncing assets: one copies a parsed asset model onto an API asset object, and one
 * finds an asset by name without regard to case.
 */
using System.Collections.Generic;
using UiPath.CommandLine.Core.Models;
using UiPath.Orchestrator.Web.ClientV3;

namespace UiPath.CommandLine.Core.Utils
{
    public static class AssetsServicesUtil
    {
        /// <summary>
        /// Sets only the value field that matches the type, plus Description. Other value fields
        /// keep what they had. Types outside the four cases set only ValueType.
        /// </summary>
        public static void UpdateDtoFromModel(AssetModel assetModel, AssetDto assetDto)
        {
            assetDto.ValueType = assetModel.Type;
            switch (assetModel.Type)
            {
                case AssetValueType2.Integer:
                    assetDto.IntValue = (int)assetModel.Value;
                    break;
                case AssetValueType2.Credential:
                    // The credential value is a string array of username then password. Missing
                    // entries become empty strings, so {"bot"} gives username "bot" and an empty
                    // password.
                    var tmpCredentialValue = assetModel.Value as string[];
                    assetDto.CredentialUsername = tmpCredentialValue.Length> 0 ? tmpCredentialValue[0] : "";
                    assetDto.CredentialPassword = tmpCredentialValue.Length > 1 ? tmpCredentialValue[1] : "";
                    break;
                case AssetValueType2.Bool:
                    assetDto.BoolValue = (bool)assetModel.Value;
                    break;
                case AssetValueType2.Text:
                    assetDto.StringValue = (string)assetModel.Value;
                    break;
            }

            assetDto.Description = assetModel.Description;
        }

        /// <summary>
        /// Compares names through ToLower and returns the first match, or null when nothing
        /// matches.
        /// </summary>
        public static AssetDto GetDesiredAsset(string name, IEnumerable<AssetDto> assets)
        {
            foreach (var asset in assets)
            {
                if (asset.Name.ToLower().Equals(name.ToLower()))
                {
                    return asset;
                }
            }
            return null;
        }
    }
}
