/*
 * Wraps the builder's part list with a format version and stores it as UTF-8 JSON through
 * DataContractJsonSerializer. Deserialize accepts either a bare JSON array of parts, read as
 * version 1, or a versioned object. It upgrades version 1 to the current version 2 before
 * returning. Errors in either direction are traced and then rethrown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Diagnostics;
using System.Text;
using System.Text.RegularExpressions;

namespace UiPath.IntelligentOCR.Activities.Design.DocumentExtraction.ConfigureRegexes.Builder.ViewModels
{
    [DataContract]
    internal class RegexPartsModel
    {
        /// <summary>
        /// Version written by the one-argument constructor. Deserialize migrates only version 1
        /// models.
        /// </summary>
        internal const int CurrentVersion = 2;

        public RegexPartsModel(List<RegExPart> parts) : this(CurrentVersion, parts)
        {
        }

        public RegexPartsModel(int version, List<RegExPart> parts)
        {
            UiPath.TorvaVio.Utils.Check.AbsolutePositive(version, nameof(version));
            Version = version;
            Parts = parts;
        }

        [DataMember]
        public int Version
        {
            get; set;
        }

        [DataMember]
        public List<RegExPart> Parts
        {
            get; set;
        }


        public string Serialize()
        {
            try
            {
                var serializer = new DataContractJsonSerializer(typeof(RegexPartsModel));

                using (var stream = new MemoryStream())
                {
                    serializer.WriteObject(stream, this);

                    var jsonBytes = stream.ToArray();
                    return Encoding.UTF8.GetString(jsonBytes, 0, jsonBytes.Length);
                }
            }
            catch (Exception e)
            {
                Trace.TraceError($"Serialization error: {e}");
                throw;
            }
        }

        public static RegexPartsModel Deserialize(string json)
        {
            try
            {
                using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(json)))
                {
                    RegexPartsModel model;
                    // A bare array is the unversioned form, so it is treated as version 1 and
                    // migrated below.
                    if (json.StartsWith("["))
                    {
                        var serializer = new DataContractJsonSerializer(typeof(List<RegExPart>));
                        var parts = (List<RegExPart>)serializer.ReadObject(stream);

                        model = new RegexPartsModel(1, parts);
                    }
                    else
                    {
                        var serializer = new DataContractJsonSerializer(typeof(RegexPartsModel));
                        model = (RegexPartsModel)serializer.ReadObject(stream);
                    }

                    if (model.Version == 1)
                    {
                        // Objects saved with version 1 are migrated the same way as bare arrays.
                        MigrateModelFromVers1To2(model);
                    }

                    return model;
                }
            }
            catch (Exception e)
            {
                Trace.TraceError($"Deserialization error: {e}");
                throw;
            }
        }

        /// <summary>
        /// Version 2 keeps literal values unescaped, because RegExPart.AddParanthesesAroundPartText
        /// escapes them when building. A version 1 value such as "a\.b" is therefore unescaped once
        /// to "a.b" so it is not escaped twice. Parts with other operations are left unchanged.
        /// </summary>
        private static void MigrateModelFromVers1To2(RegexPartsModel model)
        {
            model.Version = 2;
            foreach (var part in model.Parts)
            {
                if (part.OperationID == "LIT")
                {
                    part.OperationValue = Regex.Unescape(part.OperationValue);
                }
            }
        }
    }
}
