/*
 * Stores and loads assets whose per-robot values may hold credentials or key-value lists, kept as
 * JSON in each value's Value string. Writes check the name, and on update also the unchanged value
 * type, then serialize credentials into Value before calling the base repository methods. Reads
 * include AssetValues and their Robot, then deserialize Value back into Credential or
 * KeyValueList. The robot credential methods load the asset named RobotCredential, change its
 * value list in memory and save it through UpdateAsync with validation bypassed.
 * DeserializeComplexValues is static so the query extension can apply it to list results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Abp.UI;
using Newtonsoft.Json;
using UiPath.Core.Interfaces.Repositories;
using UiPath.Core.Model;
using UiPath.Core.Model.Assets;
using UiPath.Core.Resources;

namespace UiPath.Core.Services.Assets
{
    public class AssetsManager : EntityManager<UiAsset>
    {
        public AssetsManager(IAssetsRepository assetsRepository)
            : base(assetsRepository)
        {
        }

        public override async Task<long> CreateAsync(UiAsset asset)
        {
            // No saved asset is being replaced, so 0 is passed as the id to leave out of the name
            // check.
            await CheckUniqueAssetName(asset.Name, 0);

            // Serializing just before the base call puts each value's current Credential object
            // into its Value string.
            SerializeComplexValues(asset);
            var assetId = await base.CreateAsync(asset);

            return assetId;
        }

        public async Task UpdateAsync(UiAsset asset, bool bypassValidation = false)
        {
            // The robot credential methods pass true here, since they change only the values of
            // the RobotCredential asset.
            if (!bypassValidation)
            {
                // The type check loads the stored asset by id, so it runs before the name check
                // and before anything is written.
                await CheckAssetTypeIsUnchanged(asset);
                // Passing the asset's own id lets an asset keep its current name without clashing
                // with itself.
                await CheckUniqueAssetName(asset.Name, asset.Id);
            }

            SerializeComplexValues(asset);
            await base.UpdateAsync(asset);
        }

        public override async Task DeleteAsync(long assetId)
        {
            // When no asset has this id, the method returns without deleting anything.
            var entity = GetInstance(a => a.Id == assetId, null, false);
            if (entity != null)
            {
                await mainRepo.DeleteAsync(entity);
            }
        }

        public async Task<UiAsset> GetInstanceAsync(long id, bool noTracking = true)
        {
            // Robot is included under AssetValues so the deserialized values carry their robot.
            var instance = await base.GetInstanceAsync(id, new []{ "AssetValues", "AssetValues.Robot" }, noTracking);
            DeserializeComplexValues(instance);
            return instance;
        }

        public async Task UpdateWindowsCredential(UiRobot robotEntity, UiEncryptedCredential newCredential)
        {
            var credAsset = GetWindowsCredentialAsset(noTracking: true);

            // SingleOrDefault throws if the asset holds more than one value for this robot, so at
            // most one value per robot is expected.
            var robotAssetValue = credAsset.AssetValues.SingleOrDefault(av =>
                av.RobotId == robotEntity.Id);
            if (robotAssetValue == null)
            {
                // Adding a new value:
                robotAssetValue = new UiAssetValue()
                    {
                        RobotId = robotEntity.Id,
                        Credential = newCredential
                    };
                credAsset.AssetValues.Add(robotAssetValue);
            }
            else
            {
                // Changing existing value:
                robotAssetValue.Credential = newCredential;

            }

            // The asset was read without tracking, so the whole asset, with the new or changed
            // value, is saved through UpdateAsync, which reserializes every credential.
            await UpdateAsync(credAsset, bypassValidation: true);
        }
        public async Task ClearRobotCredential(UiRobot robotEntity)
        {
            var credAsset = GetWindowsCredentialAsset(noTracking: true);

            // This matches on the robot's Key, not on RobotId as UpdateWindowsCredential does, and
            // skips values whose Robot is not loaded.
            var robotAssetValue = credAsset.AssetValues.FirstOrDefault(x => x.Robot != null && x.Robot.Key == robotEntity.Key);
            credAsset.AssetValues.Remove(robotAssetValue);

            await UpdateAsync(credAsset, bypassValidation: true);
        }

        public virtual UiAsset GetAssetByName(string assetName)
        {
            // Both sides are lowered, so the lookup ignores case, e.g. "robotcredential" finds
            // "RobotCredential".
            var asset = GetInstance(a => a.Name.ToLower() == assetName.ToLower(), new[] { "AssetValues", "AssetValues.Robot" }, true);

            if (asset != null)
            {
                DeserializeComplexValues(asset);
            }

            return asset;
        }

        /// <summary>
        /// Null input returns at once. The method also fills ValueType on every value, so it must
        /// run before anything reads those fields.
        /// </summary>
        public static void DeserializeComplexValues(UiAsset asset)
        {
            if (asset == null)
            {
                return;
            }
            if (asset.AssetValues != null)
            {
                // The Robot value is nested into asset values. We use this assignment to make sure its enum value
                // is matching the asset type
                foreach (var value in asset.AssetValues)
                {
                    value.ValueType = asset.ValueType;
                }

                switch (asset.ValueType)
                {
                    case AssetValueType.Credential:
                    case AssetValueType.WindowsCredential:
                        foreach (var value in asset.AssetValues)
                        {
                            // Both credential types share one JSON shape. A value with a null
                            // Value gets an empty UiEncryptedCredential.
                            value.Credential = DeserializeAssetValue<UiEncryptedCredential>(value);
                        }
                       
                        break;
                    case AssetValueType.KeyValueList:
                        foreach (var value in asset.AssetValues)
                        {
                            // A null Value gives an empty list, not null.
                            value.KeyValueList = DeserializeAssetValue<List<KeyValuePair<string, string>>>(value);
                        }

                        break;
                }
            }
        }

        /// <summary>
        /// Writing uses TypeNameHandling.Auto, which adds $type names only where the runtime type
        /// differs from the declared type.
        /// </summary>
        private static readonly JsonSerializerSettings s_serializerSettings = new JsonSerializerSettings
        {
            TypeNameHandling = TypeNameHandling.Auto
        };

        /// <summary>
        /// Reading uses TypeNameHandling.None, so stored $type names are ignored and only the
        /// requested type T is built.
        /// </summary>
        private static readonly JsonSerializerSettings s_deserializerSettings = new JsonSerializerSettings
        {
            TypeNameHandling = TypeNameHandling.None
        };
        
        /// <summary>
        /// The new() constraint lets this return a fresh empty object when no value is stored.
        /// </summary>
        private static T DeserializeAssetValue<T>(UiAssetValue assetValue) where T : new()
        {
            return assetValue.Value != null ? JsonConvert.DeserializeObject<T>(assetValue.Value, s_deserializerSettings) : new T();
        }

        private async Task CheckUniqueAssetName(string assetName, long currentId)
        {
            // Any other asset with the same name counts as a clash. The full match list is loaded,
            // and only its count is used.
            var match = await mainRepo.GetAllListAsync(a => a.Id != currentId && a.Name == assetName);
            if (match.Count > 0)
            {
                throw new UserFriendlyException(L(ErrorMessages.NameAlreadyUsed, assetName));
            }
        }

        private async Task CheckAssetTypeIsUnchanged(UiAsset updatedValue)
        {
            // The incoming type is compared with the stored row, so the type of a saved asset
            // can't be changed by update.
            var currentValue = await GetInstanceAsync(updatedValue.Id);
            if (currentValue.ValueType != updatedValue.ValueType)
            {
                throw new UserFriendlyException(L(ErrorMessages.AssetTypeNonUpdatable));
            }
        }

        private void SerializeComplexValues(UiAsset asset)
        {
            if (asset == null)
            {
                return;
            }

            switch (asset.ValueType)
            {
                case AssetValueType.Credential:
                case AssetValueType.WindowsCredential:
                    // Only the credential types are written back here. Key-value lists are not
                    // serialized by this method.
                    foreach (var value in asset.AssetValues)
                    {
                        value.Value = JsonConvert.SerializeObject(value.Credential, s_serializerSettings);
                    }
                    break;
            }
        }

        private UiAsset GetWindowsCredentialAsset(bool noTracking = false)
        {
            // The credential asset is found by the fixed name RobotCredential, compared without
            // regard to case.
            var credAsset = GetInstance(a => a.Name.ToLower() == "RobotCredential".ToLower(),  new []{ "AssetValues", "AssetValues.Robot" }, noTracking);
            if (credAsset == null)
            {
                throw new UserFriendlyException(L(ErrorMessages.AssetDoesNotExist, "RobotCredential"));
            }
            // Deserializing here lets callers read Credential on each value directly.
            DeserializeComplexValues(credAsset);
            return credAsset;
        }

        public bool HasRobotWindowsCredentialAsset(UiRobot robotEntity)
        {
            var credAsset = GetWindowsCredentialAsset(noTracking: true);
            // This matches by robot Key in the same way ClearRobotCredential does.
            return credAsset.AssetValues.Any(x => x.Robot != null && x.Robot.Key == robotEntity.Key);
        }
    }
}
