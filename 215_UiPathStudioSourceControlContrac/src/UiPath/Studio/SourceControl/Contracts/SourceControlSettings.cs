/*
 * Source control settings holding one flag, with copying and equality defined over that flag.
 */
using System;
using UiPath.Studio.Contracts;

namespace UiPath.Studio.SourceControl.Contracts
{
    public sealed class SourceControlSettings : IEquatable<SourceControlSettings>, ICopyFrom<SourceControlSettings>
    {
        public bool CheckInOnPublish { get; set; }

        /// <summary>
        /// A null source leaves the flag unchanged.
        /// </summary>
        public void CopyFrom(SourceControlSettings other)
        {
            if (other == null)
            {
                return;
            }

            CheckInOnPublish = other.CheckInOnPublish;
        }

        /// <summary>
        /// Null is never equal. Otherwise only CheckInOnPublish is compared, so two instances that
        /// both have it set to true are equal.
        /// </summary>
        public bool Equals(SourceControlSettings other)
        {
            if (other == null)
            {
                return false;
            }

            return other.CheckInOnPublish == CheckInOnPublish;
        }
    }
}
