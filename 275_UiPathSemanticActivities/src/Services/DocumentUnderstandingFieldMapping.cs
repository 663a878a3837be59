/*
 * Turns raw document-understanding field keys such as "invoice-no" into display names. GetFriendly
 * looks the key up in the Mapping table. It first tries the entry for the given detection type,
 * then the entry stored under DetectionType.None, which serves every type. When neither exists it
 * falls back to GetGenericFriendly, which builds a name from the key itself. Lookups are exact and
 * case-sensitive, so keys must be lower-case and hyphenated as in the table;
 * DocumentUnderstandingService lower-cases field names before calling in.
 */
using System.Collections.Generic;
using UiPath.Shared.Extensions;

namespace UiPath.Semantic.Activities.Services
{
    internal static class DocumentUnderstandingFieldMapping
    {
        /// <summary>
        /// Resolves a name in three tiers: the type-specific entry, then the None entry for the
        /// key, then the generic rewrite. For example, "tax" with DUUtilityBill gives "Tax amount"
        /// from the first tier. "ein" with DUInvoice has only a None entry and gives "EIN". "total"
        /// with DUUtilityBill has neither a DUUtilityBill nor a None entry, so it falls through and
        /// becomes "Total". fieldName must not be null, because Dictionary.TryGetValue throws
        /// ArgumentNullException for a null key.
        /// </summary>
        public static string GetFriendly(Enums.DetectionType type, string fieldName)
        {
            // A key that is in Mapping but has neither the requested type nor None still reaches
            // the generic fallback below. So "date", "name" and "total", which have only DUInvoice
            // entries, get generic names for other types.
            if (Mapping.TryGetValue(fieldName, out var mapping))
            {
                if (mapping.TryGetValue(type, out var friendlyName))
                {
                    return friendlyName;
                }

                // None is the type-independent default and is checked only after the exact type,
                // so a type-specific name wins when both exist.
                if (mapping.TryGetValue(Enums.DetectionType.None, out friendlyName))
                {
                    return friendlyName;
                }
            }

            return GetGenericFriendly(fieldName);
        }

        /// <summary>
        /// Builds a name from the key alone: hyphens become spaces, and the first character that is
        /// neither a space nor a digit is upper-cased. "12-box-code" becomes "12 box code"; the
        /// first letter is 'b' at index 3, which gives "12 Box code". Null or empty input is
        /// returned unchanged.
        /// </summary>
        public static string GetGenericFriendly(string fieldName)
        {
            // Guards the Replace call below, which would throw on a null reference; an empty key
            // has nothing to rewrite.
            if (string.IsNullOrEmpty(fieldName))
            {
                return fieldName;
            }

            // Only '-' is treated as a separator; underscores and other punctuation stay in the
            // result.
            var friendlyName = fieldName.Replace('-', ' ');
            // Skipping leading digits and spaces makes numbered keys like "7-socsec-tips"
            // capitalize their first word, giving "7 Socsec tips". The predicate overload of
            // IndexOf comes from UiPath.Shared.Extensions.
            var index = friendlyName.IndexOf(c => c != ' ' && !char.IsDigit(c));
            // A key made only of digits and hyphens, such as "10-2", has no such character, so "10
            // 2" is returned without capitalization.
            if (index != -1)
            {
                // Rebuilds the string from the prefix, the upper-cased character and the text
                // after it; char.ToUpper here uses the current culture.
                friendlyName = $"{friendlyName.Substring(0, index)}{char.ToUpper(friendlyName[index])}{(index == friendlyName.Length ? string.Empty : friendlyName.Substring(index + 1))}";
            }

            return friendlyName;
        }

        /// <summary>
        /// Outer keys are raw lower-case field keys; each inner dictionary maps a detection type to
        /// its display name, with None standing for any type. A new key must use the exact
        /// lower-case spelling the service sends, since the default comparer is case-sensitive. It
        /// needs a None entry if its name should apply to every detection type. Duplicate outer or
        /// inner keys here would throw when the class is first used, because collection
        /// initializers call Add.
        /// </summary>
        internal static readonly Dictionary<string, Dictionary<Enums.DetectionType, string>> Mapping = new Dictionary<string, Dictionary<Enums.DetectionType, string>>
        {
            {
                "10-dep-care-benefits",
                new Dictionary<Enums.DetectionType, string>
                {
                    {Enums.DetectionType.None, "10 Dependent care benefits"}

                }
            },
            {
                "11-nonqual-plans",
                new Dictionary<Enums.DetectionType, string>
                {
                    { Enums.DetectionType.None, "11 Non-qualified plans"}

                }
            },
            {
                "13-third-party",
                new Dictionary<Enums.DetectionType, string>
                {
                    {Enums.DetectionType.None, "13 Third-party" }
                }
            },
            {
                "2-fed-tax-withhelf",
                new Dictionary<Enums.DetectionType, string>
                {
                    {Enums.DetectionType.None, "2 Fed tax withheld" }

                }
            },
            {
                "3-soc-sec-wages",
                new Dictionary<Enums.DetectionType, string>
                {
                    {Enums.DetectionType.None, "3 Social security wages" }

                }
            },
            {
                "4-socsec-tax-withheld",
                new Dictionary<Enums.DetectionType, string>
                {
                    {Enums.DetectionType.None, "4 Social security tax withheld" }
                }
            },
            {
                "7-socsec-tips",
                new Dictionary<Enums.DetectionType, string>
                {
                    {Enums.DetectionType.None, "7 Social security tips" }
                }
            },
            {
                "9-advance-eic-payment",
                new Dictionary<Enums.DetectionType, string>
                {
                    {Enums.DetectionType.None, "9 Advance earned income credit payment" }
                }
            },
            {
                "account-no",
                new Dictionary<Enums.DetectionType, string>
                {
                    { Enums.DetectionType.None, "Account number" }
                }
            },
            {
                "billing-addr",
                new Dictionary<Enums.DetectionType, string>
                {
                    { Enums.DetectionType.None, "Billing address" }
                }
            },
            {
                "billing-vat-no",
                new Dictionary<Enums.DetectionType, string>
                {
                    { Enums.DetectionType.None, "Billing VAT number" }
                }
            },
            {
                "client-vat-no",
                new Dictionary<Enums.DetectionType, string>
                {
                    { Enums.DetectionType.None, "Client VAT number" }
                }
            },
            {
                "date",
                new Dictionary<Enums.DetectionType, string>
                {
                    { Enums.DetectionType.DUInvoice, "Invoice date"}
                }
            },
            {
                "ein",
                new Dictionary<Enums.DetectionType, string>
                {
                    { Enums.DetectionType.None, "EIN" }
                }
            },
            {
                "employer-addr",
                new Dictionary<Enums.DetectionType, string>
                {
                    { Enums.DetectionType.None, "Employer address" }
                }
            },
            {
                "id-no",
                new Dictionary<Enums.DetectionType, string>
                {
                    { Enums.DetectionType.None, "ID number" }
                }
            },
            {
                "id-no2",
                new Dictionary<Enums.DetectionType, string>
                {
                    { Enums.DetectionType.None, "ID number 2" }
                }
            },
            {
                "invoice-no",
                new Dictionary<Enums.DetectionType, string>
                {
                    { Enums.DetectionType.None, "Invoice number" }
                }
            },
            {
                "item-po-no",
                new Dictionary<Enums.DetectionType, string>
                {
                    { Enums.DetectionType.None, "Customer purchase order number - item level" }
                }
            },
            {
                "line-no",
                new Dictionary<Enums.DetectionType, string>
                {
                    { Enums.DetectionType.None, "Line number" }
                }
            },
            {
                "mrz",
                new Dictionary<Enums.DetectionType, string>
                {
                    { Enums.DetectionType.None, "Machine-readable zone"}
                }
            },
            {
                "name",
                new Dictionary<Enums.DetectionType, string>
                {
                    { Enums.DetectionType.DUInvoice, "Vendor name"}
                }
            },
            {
                "part-no",
                new Dictionary<Enums.DetectionType, string>
                {
                    { Enums.DetectionType.None, "Part number"}
                }
            },
            {
                "passport-no",
                new Dictionary<Enums.DetectionType, string>
                {
                    { Enums.DetectionType.None, "Passport number"}
                }
            },
            {
                "payment-addr",
                new Dictionary<Enums.DetectionType, string>
                {
                    { Enums.DetectionType.None, "Payment address"}
                }
            },
            {
                "personal-id",
                new Dictionary<Enums.DetectionType, string>
                {
                    { Enums.DetectionType.None, "Personal ID"}
                }
            },
            {
                "po-number",
                new Dictionary<Enums.DetectionType, string>
                {
                    { Enums.DetectionType.None, "PO number"}
                }
            },
            {
                "po-no",
                new Dictionary<Enums.DetectionType, string>
                {
                    { Enums.DetectionType.None, "Customer purchase order number"}
                }
            },
            {
                "service-addr",
                new Dictionary<Enums.DetectionType, string>
                {
                    { Enums.DetectionType.None, "Service address"}
                }
            },
            {
                "shipping-addr",
                new Dictionary<Enums.DetectionType, string>
                {
                    { Enums.DetectionType.None, "Shipping address" }
                }
            },
            {
                "ssn",
                new Dictionary<Enums.DetectionType, string>
                {
                    { Enums.DetectionType.None, "SSN" }
                }
            },
            {
                "tax",
                new Dictionary<Enums.DetectionType, string>
                {
                    { Enums.DetectionType.DUInvoice, "Tax amount"},
                    { Enums.DetectionType.DUUtilityBill, "Tax amount"},
                }
            },
            {
                "total",
                new Dictionary<Enums.DetectionType, string>
                {
                    { Enums.DetectionType.DUInvoice, "Total amount"}
                }
            },
            {
                "vendor-addr",
                new Dictionary<Enums.DetectionType, string>
                {
                    { Enums.DetectionType.None, "Vendor address" }
                }
            },
            {
                "vendor-vat-no",
                new Dictionary<Enums.DetectionType, string>
                {
                    { Enums.DetectionType.None, "Vendor VAT number" }
                }
            },
       };
    }
}
