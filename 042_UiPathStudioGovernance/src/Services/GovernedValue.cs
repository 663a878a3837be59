using System;
using UiPath.Studio.Contracts.Governance;

namespace UiPath.Studio.Governance.Services
{
    /// <summary>
    /// A setting that a governance policy may lock: while the policy governs it, reads give the
    /// policy's value; else the user's own (fallback) value. Writes go to the user's setting, and
    /// only while editing is allowed.
    /// </summary>
    public class GovernedValue<T> : IGovernedValue<T>
    {
        public Func<bool> ResolveIsGoverned { get; set; }

        public Func<bool> ResolveAllowEdit { get; set; }

        public Action<T> SetValue { get; set; }

        public Func<T> GetFallbackValue { get; set; }

        public Func<T> GetGovernedValue { get; set; }

        public bool IsGoverned => ResolveIsGoverned?.Invoke() ?? false;

        public bool AllowEdit => ResolveAllowEdit?.Invoke() ?? true;

        public T Value
        {
            get => IsGoverned ? GetGovernedValue() : GetFallbackValue();
            set
            {
                if (AllowEdit)
                {
                    SetValue?.Invoke(value);
                }
            }
        }

        /// <summary>
        /// The commit step: while the policy governs the setting, its value is written into the
        /// user's setting, so that what is stored matches what is in force.
        /// </summary>
        public GovernedValue<T> Commit()
        {
            if (IsGoverned)
            {
                SetValue?.Invoke(GetGovernedValue());
            }

            return this;
        }
    }
}
