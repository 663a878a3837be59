/*
 * Policy response model read from JSON, with value equality over policy name, availability and the
 * JSON form of Data. Signature and LastUpdatedUtc take no part in Equals or GetHashCode. The
 * helpers compare Data by serializing both sides to indented JSON text and comparing the strings,
 * so property order affects equality. They also provide an order-independent collection hash and a
 * containment check between collections.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UiPath.Studio.Orchestrator.RoboticsOps.Model
{
    public sealed class RoboticsOpsResponse : IEquatable<RoboticsOpsResponse>
    {
        [JsonProperty(PropertyName = "availability")]
        public int Availability { get; set; }

        [JsonProperty("policy-name")]
        public string PolicyName { get; set; }

        [JsonProperty(PropertyName = "data")]
        public object Data { get; set; }

        [JsonProperty(PropertyName = "signature")]
        public string Signature { get; set; }

        /// <summary>
        /// Has no JsonProperty, so it maps by its own name. It is also left out of equality.
        /// </summary>
        public DateTime? LastUpdatedUtc { get; set; }

        public bool Equals(RoboticsOpsResponse other)
        {
            if (other == null)
            {
                return false;
            }

            // Two responses that differ only in Signature or LastUpdatedUtc compare equal.
            return PolicyName == other.PolicyName
                   && Availability == other.Availability
                   && RoboticsOpsResponseHelpers.EqualJsonData(Data, other.Data);
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            // Any other type yields false.
            var robotslOpsResponse = obj as RoboticsOpsResponse;
            if (robotslOpsResponse == null)
            {
                return false;
            }

            return Equals(robotslOpsResponse);
        }

        public override int GetHashCode()
        {
            // Hashes the same three values Equals compares, so equal responses hash alike. For
            // example, Availability 1 and a null PolicyName give 7*31+1=218, then 218*31+0=6758,
            // before the Data part is added. Overflow wraps in the default unchecked context.
            var hash = 7;
            hash = hash * 31 + Availability.GetHashCode();
            hash = hash * 31 + (PolicyName == null ? 0 : PolicyName.GetHashCode());
            // Uses the same indented JSON text as EqualJsonData, so equal Data gives equal text.
            // Data must serialize to a JSON object for JObject.FromObject to accept it.
            var dataJson = Data == null ? string.Empty : JObject.FromObject(Data).ToString(Newtonsoft.Json.Formatting.Indented);
            hash = hash * 31 + dataJson.GetHashCode();
            return hash;
        }
    }

    internal static class RoboticsOpsResponseHelpers
    {
        /// <summary>
        /// Summing the item hashes makes the order irrelevant. For example, item hashes 3 and 5
        /// give 31*8+2=250. A null item throws.
        /// </summary>
        public static int GetCollectionHashCode<T>(IEnumerable<T> list)
        {
            int itemHashSum = 0;
            int itemsNo = 0;
            foreach (var item in list)
            {
                itemHashSum += item.GetHashCode();
                itemsNo++;
            }

            return (31 * itemHashSum + itemsNo.GetHashCode());
        }

        /// <summary>
        /// Checks only that every item of c1 is in c2, so {1} against {1,2} is true. Either
        /// argument being null gives false, even when both are null.
        /// </summary>
        public static bool EqualCollections<T>(ICollection<T> c1, ICollection<T> c2)
        {
            if (c1 == null || c2 == null)
            {
                return false;
            }

            foreach (var item in c1)
            {
                if (!c2.Contains(item))
                {
                    return false;
                }
            }

            return true;
        }

        public static bool EqualJsonData(object data1, object data2)
        {
            // Two null payloads count as equal, and a single null does not.
            if (data1 == null && data2 == null)
            {
                return true;
            }

            if (data1 == null || data2 == null)
            {
                return false;
            }
            // This is a text comparison, so the same properties in a different order compare
            // unequal.
            var data1Json = JObject.FromObject(data1).ToString(Newtonsoft.Json.Formatting.Indented);
            var data2Json = JObject.FromObject(data2).ToString(Newtonsoft.Json.Formatting.Indented);
            return data1Json.Equals(data2Json);
        }
    }
}
