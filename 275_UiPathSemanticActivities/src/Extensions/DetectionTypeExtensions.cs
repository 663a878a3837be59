/*
 * Answers, for each detection type, which capabilities it supports and which steps it requires. It
 * also maps DU types to and from their document-type names. A single lookup table supplies the
 * names for ToDUType and FromDUType and is the membership test for IsDocumentUnderstanding, so a
 * new DU type needs only a new entry there.
 */
using System.Collections.Generic;
using System.Linq;
using UiPath.Semantic.Activities.Enums;

namespace UiPath.Semantic.Activities.Extensions
{
    internal static class DetectionTypeExtensions
    {
        /// <summary>
        /// There is one entry per DU type. A type missing here is not DU, and ToDUType throws
        /// KeyNotFoundException for it.
        /// </summary>
        private static readonly Dictionary<DetectionType, string> s_docTypeToUrlMapping = new Dictionary<DetectionType, string>
        {
            { DetectionType.DUOther, "other" },
            { DetectionType.DUInvoice, "invoices" },
            { DetectionType.DUInvoiceAU, "invoices_au" },
            { DetectionType.DUInvoiceIndia, "invoices_india" },
            { DetectionType.DUPurchaseOrder, "purchase_orders" },
            { DetectionType.DUReceipt, "receipts" },
            { DetectionType.DUUtilityBill, "utility_bills" },
            { DetectionType.DUIdCard, "id_cards" },
            { DetectionType.DUPassport, "passports" },
            { DetectionType.DUW2, "w2" },
            { DetectionType.DURemittanceAdvice, "remittance_advices" },
            { DetectionType.DUVehicleTitle, "vehicle_titles" },
            { DetectionType.DUPackingList, "packing_lists" },
            { DetectionType.DUW9, "w9" },
            { DetectionType.DU1040, "1040" },
            { DetectionType.DU4506t, "4506t" },
            { DetectionType.DU990, "990" },
            { DetectionType.DUAcord125, "acord125" },
            { DetectionType.DUAcord126, "acord126" },
            { DetectionType.DUAcord131, "acord131" },
            { DetectionType.DUAcord140, "acord140" },
            { DetectionType.DUAcord25, "acord25" },
            { DetectionType.DUBankStatement, "bank_statements" },
            { DetectionType.DUBillLading, "bills_of_lading" },
            { DetectionType.DUCheck, "checks" },
            { DetectionType.DUFM1003, "fm1003" },
            { DetectionType.DUI9, "i9" }
        };

        /// <summary>
        /// SingleInput supports bulk insert here while also counting as unstructured in
        /// IsUnstructured.
        /// </summary>
        public static bool IsBulkInsertSupported(this DetectionType type) =>
            type is DetectionType.Excel or DetectionType.SingleInput or DetectionType.GoogleSheet;

        public static bool IsUniversalExtractor(this DetectionType type) => type is DetectionType.Universal;

        /// <summary>
        /// The kinds whose fields are not laid out on the source but asked for (as a schema of such a kind is).
        /// </summary>
        public static bool IsUnstructured(this DetectionType type) =>
            type is DetectionType.GPT or DetectionType.QuestionAnswer or DetectionType.SingleInput;

        /// <summary>
        /// A structured source whose fields can also be asked for by queries: the universal extractor's.
        /// </summary>
        public static bool IsQueryableStructured(this DetectionType type) => type.IsUniversalExtractor();

        public static bool IsPauseSupported(this DetectionType type) => type is DetectionType.ComputerVision;

        /// <summary>
        /// Every type except the two spreadsheet types needs a screenshot, Pdf included.
        /// </summary>
        public static bool IsScreenshotRequired(this DetectionType type) =>
            type is not (DetectionType.Excel or DetectionType.GoogleSheet);

        public static bool IsTypeDetectionSupported(this DetectionType type) =>
            type is not (DetectionType.Excel or DetectionType.ExtractData or DetectionType.GoogleSheet);

        /// <summary>
        /// This and RequiresMultiRowReload share one rule: Pdf is the only type exempt.
        /// </summary>
        public static bool RequiresMultiRowUserInput(this DetectionType type) =>
            type is not DetectionType.Pdf;

        public static bool RequiresMultiRowReload(this DetectionType type) =>
            type is not DetectionType.Pdf;

        /// <summary>
        /// ComputerVision is the only type that blocks during detection and, per IsPauseSupported,
        /// the only one that can pause.
        /// </summary>
        public static bool RequiresBlockingWhileDetection(this DetectionType type) => type is DetectionType.ComputerVision;

        /// <summary>
        /// Excel, Pdf and GoogleSheet work without a UI node; every other type needs one.
        /// </summary>
        public static bool RequiresUiNode(this DetectionType type) =>
            type is not (DetectionType.Excel or DetectionType.Pdf or DetectionType.GoogleSheet);

        /// <summary>
        /// GPT and QuestionAnswer skip schema-matching prediction, while SingleInput, the third
        /// unstructured type, still requires it.
        /// </summary>
        public static bool RequiresSchemaMatchingPrediction(this DetectionType type) =>
            type is not (DetectionType.GPT or DetectionType.QuestionAnswer);

        public static string ToDUType(this DetectionType type) => s_docTypeToUrlMapping[type];

        public static bool IsDocumentUnderstanding(this DetectionType type) => s_docTypeToUrlMapping.ContainsKey(type);

        /// <summary>
        /// The reverse lookup scans the table. An unknown or null string yields the Key of a
        /// default pair, which is the enum's zero value, so a miss looks the same as that member.
        /// </summary>
        public static DetectionType FromDUType(this string type) => s_docTypeToUrlMapping.FirstOrDefault(m => m.Value == type).Key;
    }
}
