/*
 * Contract for asset values, carrying a value type together with string, credential and key-value
 * list forms.
 */
using System;
using System.Collections.Generic;
using UiPath.Core.Model.Assets;

namespace UiPath.Core.Interfaces.Model
{
    public interface IStringValue
    {
        AssetValueType ValueType { get; set; }

        string Value { get; set; }

        UiEncryptedCredential Credential { get; set; }

        List<KeyValuePair<String, String>> KeyValueList { get; set; }
    }
}
