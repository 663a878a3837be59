/*
 * Holds the asset JSON that BaseAssetActivity deserializes. ValueType decides which typed property
 * GetRobotAsset or GetRobotCredential reads.
 */
using System;
using System.Net.Http.Headers;

namespace UiPath.Core.Activities
{
    public class RobotAssetModel
    {
        public string Name { get; set; }

        public AssetValueType ValueType { get; set; }

        public string Value { get; set; }

        public string StringValue { get; set; }

        public bool BoolValue { get; set; }

        public int IntValue { get; set; }

        public string CredentialUsername { get; set; }

        public string CredentialPassword { get; set; }
    }
}
