/*
 * Marks a field or property, once per member, for masking, with a MaskType plus optional prefix,
 * suffix, padding and range settings. The Prefix, Suffix and Padding setters check their values
 * through Preconditions and throw ArgumentException on bad input. Named attribute arguments run
 * these setters when the attribute is created, for example through reflection, so an invalid
 * setting fails at that point.
 */
using System;

namespace UiPath.DatabaseMask
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false)]
    public class MaskAttribute : Attribute
    {
        private int _prefix;
        /// <summary>
        /// Stays null until Padding is set, because the getter returns the field without any check.
        /// </summary>
        private string _padding;
        private int _suffix;

        public MaskAttribute()
        {
            Type = MaskType.Default;
        }

        public MaskAttribute(MaskType type)
        {
            Type = type;
        }

        public MaskType Type { get; private set; }

        public int Prefix
        {
            get => _prefix;
            set
            {
                Preconditions.CheckArgument(value >= 0, "Prefix cannot be negative");
                _prefix = value;
            }
        }
        public int Suffix
        {
            get => _suffix;
            set
            {
                Preconditions.CheckArgument(value >= 0, "Suffix cannot be negative");
                _suffix = value;
            }
        }

        public string Padding
        {
            get => _padding;
            set
            {
                Preconditions.CheckArgument(!string.IsNullOrEmpty(value), "Padding cannot be empty");
                _padding = value;
            }
        }

        /// <summary>
        /// Unlike Prefix and Suffix, the range properties accept any int, including negatives, and
        /// nothing requires StartRange to be at most EndRange.
        /// </summary>
        public int StartRange { get; set; }

        public int EndRange { get; set; }
    }
}
