/*
 * Splits a full address into its separate ranges, then splits one range into sheet and local
 * parts. Both steps scan for a separator character while counting SheetNameWrapper characters, so
 * separators inside a wrapped sheet name are ignored. SplitIntoRanges relies on
 * GetAllNonEnclosedCharacterPositions, which calls GetFirstNonEnclosedCharacterPosition again from
 * just after each hit.
 */
using System.Collections.Generic;

namespace UiPath.Excel.OpenXml
{
    internal static class AddressParsingExtensionMethods
    {
        /// <summary>
        /// The text between consecutive separator positions becomes one piece, and the tail after
        /// the last separator is added at the end. With no separators the result is a one-item list
        /// holding the whole string.
        /// </summary>
        public static IEnumerable<string> SplitIntoRanges(this string fullAddress)
        {
            var addresses = new List<string>();
            var positions = GetRangeSeparatorPositions(fullAddress);
            int lastSplitPosition = 0;
            foreach (var position in positions)
            {
                addresses.Add(fullAddress.Substring(lastSplitPosition, position - lastSplitPosition));
                // Skip the separator itself. With hits at 5 and 11 in a 15-character string, the
                // pieces are [0,5), [6,11) and [11+1,15).
                lastSplitPosition = position + 1;
            }
            addresses.Add(fullAddress.Substring(lastSplitPosition));
            return addresses;
        }

        /// <summary>
        /// Without a separator the whole string is treated as the sheet and the local part is null.
        /// OpenXmlRange then finds no valid builder for that null local part and returns null.
        /// </summary>
        public static OpenXmlRangeAddress GetSheetAndLocalAddress(this string singleRangeAddress)
        {
            var position = GetSingleAddressSeparatorPosition(singleRangeAddress);

            if (position == -1)
            {
                return new OpenXmlRangeAddress(singleRangeAddress, null);
            }

            return new OpenXmlRangeAddress(singleRangeAddress.Substring(0, position), singleRangeAddress.Substring(position + 1));
        }

        private static IEnumerable<int> GetRangeSeparatorPositions(string address)
        {
            return address.GetAllNonEnclosedCharacterPositions(
                ExcelConstants.SheetNameWrapper,
                ExcelConstants.MultipleRangesSeparator);
        }

        private static int GetSingleAddressSeparatorPosition(string singleAddress)
        {
            return singleAddress.GetFirstNonEnclosedCharacterPosition(
                ExcelConstants.SheetNameWrapper,
                ExcelConstants.SheetAndAddressSeparator);
        }

        /// <summary>
        /// Each search restarts with a zero wrapper count just after the previous hit. That hit was
        /// outside any wrapper, so the parity stays correct. The loop ends when a search returns
        /// -1.
        /// </summary>
        private static IEnumerable<int> GetAllNonEnclosedCharacterPositions(this string address,
            char enclosingCharacter, char characterToSearch)
        {
            int lastSplitPosition = 0;
            do
            {
                lastSplitPosition = address.GetFirstNonEnclosedCharacterPosition(enclosingCharacter,
                    characterToSearch, lastSplitPosition);
                if (lastSplitPosition > 0)
                {
                    yield return lastSplitPosition++;
                }
            } while (lastSplitPosition > 0);
        }

        /// <summary>
        /// The position counts as outside a wrapper only while an even number of wrapper characters
        /// have been seen. A doubled wrapper inside a name adds two and leaves the parity
        /// unchanged.
        /// </summary>
        private static int GetFirstNonEnclosedCharacterPosition(this string address, char enclosingCharacter, char characterToSearch, int startingPosition = 0)
        {
            int enclosingCharacterCounter = 0;
            for (int i = startingPosition; i < address.Length; i++)
            {
                if (address[i] == enclosingCharacter)
                {
                    enclosingCharacterCounter++;
                }
                if (address[i] == characterToSearch && enclosingCharacterCounter % 2 == 0)
                {
                    return i;
                }
            }
            return -1;
        }
    }
}
