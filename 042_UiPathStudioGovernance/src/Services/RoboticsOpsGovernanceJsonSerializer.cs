/*
 * Loads a signed policy response from JSON, saves it back with a fresh timestamp and signature,
 * and judges whether a cached copy is still usable. Signing and verifying both serialize
 * PolicyContent with Signature set to null and encode the indented JSON as UTF-16, so the signed
 * bytes never include the signature itself. A cache counts as valid only when content was loaded,
 * its LastUpdatedUtc lies within the allowed number of days, and the signature matches the key in
 * the fixed container.
 */
using System;
using System.Diagnostics;
using System.Text;
using Newtonsoft.Json;
using UiPath.Studio.Governance.Models;
using UiPath.Studio.Governance.Services.FileSignatureVerifier;
using UiPath.Studio.Governance.Services.Interfaces;
using UiPath.Studio.Orchestrator.RoboticsOps.Model;

namespace UiPath.Studio.Governance.Services
{
    public class RoboticsOpsGovernanceJsonSerializer : IRoboticsOpsGovernanceSerializer
    {
        private const int DefaultCacheExpireDays = 1;
        private const string DefaultRSAKeyContainerName = "robotics_rsa_key_container";

        private static readonly ConfigInfo DefaultConfigInfo = new ConfigInfo();
        private readonly IFileSignatureChecker _fileSignatureChecker;
        private readonly Encoding _byteEncoder = Encoding.Unicode;
        /// <summary>
        /// Number of days a saved policy stays valid; falls back to 1 when no value comes through
        /// PolicyContent.
        /// </summary>
        private int Availability => PolicyContent?.Availability ?? DefaultCacheExpireDays;

        public RoboticsOpsGovernanceJsonSerializer(IFileSignatureChecker fileSignatureChecker) => _fileSignatureChecker = fileSignatureChecker;
        public RoboticsOpsResponse PolicyContent { get; private set; }

        /// <summary>
        /// Returns the shared default instance until content is loaded, then a new ConfigInfo
        /// carrying the policy name on every read.
        /// </summary>
        public ConfigInfo ConfigInfo => PolicyContent == null
            ? DefaultConfigInfo
            : new ConfigInfo { Name = PolicyContent.PolicyName };

        /// <summary>
        /// Short-circuits in order, so the signature is checked only for loaded content that has
        /// not expired.
        /// </summary>
        public bool IsCacheValid => PolicyContent != null && IsNotExpired() && VerifySignature();

        public bool ArePoliciesTheSame(IRoboticsOpsGovernanceSerializer serializer)
        {
            if (serializer == null)
            {
                return false;
            }

            var policyContent = PolicyContent;
            var serializerPolicyContent = serializer.PolicyContent;
            if (policyContent == null || serializerPolicyContent == null)
            {
                return false;
            }

            return policyContent.Equals(serializerPolicyContent);
        }

        /// <summary>
        /// Replaces any earlier content; JSON text of null leaves PolicyContent null.
        /// </summary>
        public void Load(string json) => PolicyContent = FromJsonString(json);

        public string Save()
        {
            // Save needs loaded content because UpdatePolicyContentData writes into PolicyContent,
            // and it changes that object: the new timestamp and signature remain on it after the
            // call.
            UpdatePolicyContentData();
            return ToJsonString(PolicyContent);
        }

        private void UpdatePolicyContentData()
        {
            // Cleared before serializing so the signed bytes match what VerifySignature rebuilds
            // with the signature removed.
            PolicyContent.Signature = null;
            PolicyContent.LastUpdatedUtc = DateTime.UtcNow;
            var bytes = ToByteArray(PolicyContent);
            var signature = _fileSignatureChecker.HashAndSignBytes(bytes, DefaultRSAKeyContainerName);
            PolicyContent.Signature = signature;
        }

        private bool VerifySignature()
        {
            if (string.IsNullOrEmpty(PolicyContent.Signature))
            {
                return false;
            }

            var tempSignature = string.Copy(PolicyContent.Signature);
            // The finally block puts the signature back, so a validity check leaves the loaded
            // content as it was even when serialization or verification throws.
            PolicyContent.Signature = null;
            try
            {
                var bytes = ToByteArray(PolicyContent);
                return _fileSignatureChecker.VerifySignedHash(bytes, tempSignature, DefaultRSAKeyContainerName);
            }
            catch (Exception e)
            {
                Trace.TraceError(e.ToString());
            }
            finally
            {
                PolicyContent.Signature = tempSignature;
            }

            return false;
        }

        private bool IsNotExpired()
        {
            if (PolicyContent.LastUpdatedUtc.HasValue)
            {
                var dt = DateTime.UtcNow;
                // Example: saved 30 hours ago with Availability 1 gives 1.25 days, more than 1, so
                // the cache is expired; exactly 24 hours still passes.
                return dt.Subtract(PolicyContent.LastUpdatedUtc.Value).TotalDays <= Availability;
            }

            return false;
        }

        private static RoboticsOpsResponse FromJsonString(string json)
        {
            return JsonConvert.DeserializeObject<RoboticsOpsResponse>(json);
        }

        private static string ToJsonString(RoboticsOpsResponse response)
        {
            return JsonConvert.SerializeObject(response, Formatting.Indented);
        }

        private byte[] ToByteArray(RoboticsOpsResponse response)
        {
            var stringRes = ToJsonString(response);
            return _byteEncoder.GetBytes(stringRes);
        }
    }
}
