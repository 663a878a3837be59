/*
 * Reads, edits and writes back Orchestrator assets in three steps: ResolveAsset fetches one asset
 * by name, UpdateAssetLocally writes a new value into that fetched DTO only, and
 * PushAssetToOrchestrator sends the DTO back with a PUT by Id. The local update writes either the
 * asset's global fields or a single per-robot entry, chosen by the asset's scope. A value is
 * stored only when its runtime type (int, string, bool or Credential) matches the declared type; a
 * mismatch returns false, while a missing or ambiguous per-robot entry throws ArgumentException.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;
using UiPath.Core.Activities.Properties;
using UiPath.Orchestrator.Client;
using UiPath.Orchestrator.Client.Models;

namespace UiPath.OrchestratorClient.Utilities
{
    public static class AssetExtensionMethods
    {
        
        public static async Task<AssetDto> ResolveAsset(this UiPathWebApi orchestratorClient, string assetName, CancellationToken ct)
        {
            if (string.IsNullOrWhiteSpace(assetName))
                throw new ArgumentException(nameof(assetName));

            // Single quotes are doubled to escape them inside the OData string literal, so a name
            // such as O'Brien is sent as 'O''Brien'.
            var assetsRespose = await orchestratorClient.Assets.GetAssetsWithHttpMessagesAsync(
                "RobotValues",
                $"Name eq '{assetName.Replace("'", "''")}'", null, null, null, null, null, null, ct);

            try
            {
                // The name is checked again here, ignoring case. When nothing matches, including
                // an empty result, First throws InvalidOperationException, which becomes the
                // ArgumentException below.
                return assetsRespose.Body.Value.First(a => string.Equals(a.Name, assetName, StringComparison.OrdinalIgnoreCase));
            }
            catch (InvalidOperationException ex)
            {
                throw new ArgumentException(string.Format(Resources.UnavailableAsset, assetName), ex);
            }
        }

        /// <summary>
        /// Returns true only when the value was written. The result is false for an unsupported
        /// value type, for a type that differs from the asset's (for example, int 5 on a Text
        /// asset), or for a per-robot asset with no session id.
        /// </summary>
        public static bool UpdateAssetLocally(this AssetDto asset, object valueToSet, string robotSessionId = null)
        {
            if (!IsValidAssetType(valueToSet))
                return false;

            // This check runs after the value-type check, so an unsupported value returns false
            // before an asset without a ValueType can throw.
            if (!asset.ValueType.HasValue)
                throw new ArgumentException();

            if (asset.ValueScope == AssetDtoValueScope.PerRobot)
            {
                if (robotSessionId == null)
                    return false;

                // Every '*' is removed from each KeyTrail, and the remainder must be a suffix of
                // the session id. For example, "*abc" becomes "abc" and matches "x-abc". A
                // KeyTrail of "*" becomes empty and matches any session id.
                var valuesForRobot =
                    asset.RobotValues.Where(
                        t => robotSessionId.EndsWith(t.KeyTrail.Replace("*", ""))).ToArray();

                // Zero matches throw UnavailableAsset, exactly one match is written, and two or
                // more throw with the first match's KeyTrail as the message.
                switch (valuesForRobot.Count())
                {
                    case 0:
                        throw new ArgumentException(string.Format(Resources.UnavailableAsset, asset.Name));
                    case 1:
                        return valuesForRobot.First().SetRobotAssetValue(valueToSet);
                    default:
                        //Ui-16462: More than one value for that robot. 
                        //Per asset definition, it can only accept one value/robot. 
                        //It might have more if the parameter doesn't end with the machine name (e.g. ends with computer*username)
                        //Even so, if it does not end with the kee trail, drop the value and throw (user error)
                        throw new ArgumentException(valuesForRobot.First().KeyTrail);
                }
            }
            // Every scope except PerRobot writes the asset's global value fields.
            return asset.SetGlobalAssetValue(valueToSet);
        }

        /// <summary>
        ///     Pushes the updated asset data back to the orchestrator
        /// </summary>
        public static async Task PushAssetToOrchestrator(this UiPathWebApi orchestratorClient, AssetDto asset, CancellationToken ct)
        {
            // The request is never sent without an Id, because that Id is the route key of the
            // PUT.
            if(asset == null || asset.Id == null)
                throw new ArgumentException(nameof(asset));

            await orchestratorClient.Assets.PutByIdWithHttpMessagesAsync(asset.Id.Value, asset, null, ct);
        }

        /// <summary>
        /// Writes the field matching the asset's declared type and returns true. It returns false
        /// when the value has a different type, the declared type is missing, or the type is not
        /// one of the four handled.
        /// </summary>
        private static bool SetGlobalAssetValue(this AssetDto asset, object valueToSet)
        {

            if (asset.ValueType.HasValue)
            {
                switch (asset.ValueType.Value)
                {
                    case AssetDtoValueType.Credential:
                        var credAsset = valueToSet as Credential;
                        if (credAsset == null) return false;

                        asset.CredentialUsername = credAsset.Username;
                        asset.CredentialPassword = credAsset.Password;
                        return true;

                    case AssetDtoValueType.Text:
                        var stringVal = valueToSet as string;
                        if (stringVal == null)
                            return false;

                        asset.StringValue = stringVal;
                        return true;

                    case AssetDtoValueType.Bool:
                        // The 'as' conversion to a nullable type yields null for any box that is
                        // not a bool, so HasValue doubles as the type check; the Integer case
                        // works the same way.
                        var boolVal = valueToSet as bool?;
                        if (!boolVal.HasValue)
                            return false;

                        asset.BoolValue = boolVal;
                        return true;

                    case AssetDtoValueType.Integer:
                        var intVal = valueToSet as int?;
                        if (!intVal.HasValue)
                            return false;

                        asset.IntValue = intVal;
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Does the same as SetGlobalAssetValue, but for a single per-robot entry and its own
        /// value-type enum.
        /// </summary>
        private static bool SetRobotAssetValue(this AssetRobotValueDto asset, object valueToSet)
        {
            if (asset.ValueType.HasValue)
            {
                switch (asset.ValueType.Value)
                {
                    case AssetRobotValueDtoValueType.Credential:
                        var credAsset = valueToSet as Credential;
                        if (credAsset == null) return false;

                        asset.CredentialUsername = credAsset.Username;
                        asset.CredentialPassword = credAsset.Password;
                        return true;

                    case AssetRobotValueDtoValueType.Text:
                        var stringVal = valueToSet as string;
                        if (stringVal == null)
                            return false;

                        asset.StringValue = stringVal;
                        return true;

                    case AssetRobotValueDtoValueType.Bool:
                        var boolVal = valueToSet as bool?;
                        if (!boolVal.HasValue)
                            return false;

                        asset.BoolValue = boolVal;
                        return true;

                    case AssetRobotValueDtoValueType.Integer:
                        var intVal = valueToSet as int?;
                        if (!intVal.HasValue)
                            return false;

                        asset.IntValue = intVal;
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Acts as a gate on the runtime type only. Other numeric types, such as long or double,
        /// fail here even when the asset is an Integer asset.
        /// </summary>
        private static bool IsValidAssetType(object desiredAssetValue)
        {
            return desiredAssetValue is int
                   || desiredAssetValue is string
                   || desiredAssetValue is bool
                   || desiredAssetValue is Credential;
        }
    }
}
