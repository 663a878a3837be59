/*
 * Lists the extraction and detection kinds the activities handle, with attributes giving most of
 * them a localized label key and many a picker section. DetectionTypeSection groups those kinds; a
 * kind gets a section only through its DetectionTypeSection attribute, and a kind without one
 * belongs to no section. Members take implicit values in declaration order, so None is 0, DUOther
 * 1 and DUInvoice 2. Inserting a member mid-list renumbers every member after it, which matters
 * wherever the numbers rather than the names are compared or stored.
 */
using UiPath.Semantic.Activities.Attributes;
using UiPath.UIAutomationNext.Attributes;

namespace UiPath.Semantic.Activities.Enums;

internal enum DetectionType
{
    /// <summary>
    /// None has the label key "None" but no section attribute, so it falls in no
    /// DetectionTypeSection group.
    /// </summary>
    [LocalizedDisplayName("None")]
    None,

    /// <summary>
    /// Most document kinds below use keys of the form DetectionTypeDU plus the kind, but this one
    /// uses the bare key "Other"; label and section come from the attributes, not from the member
    /// name.
    /// </summary>
    [LocalizedDisplayName("Other")]
    [DetectionTypeSection(DetectionTypeSection.SpecificDocuments)] DUOther,

    [LocalizedDisplayName("DetectionTypeDUInvoice")]
    [DetectionTypeSection(DetectionTypeSection.SpecificDocuments)] DUInvoice,

    [LocalizedDisplayName("DetectionTypeDUPassport")]
    [DetectionTypeSection(DetectionTypeSection.SpecificDocuments)] DUPassport,

    [LocalizedDisplayName("DetectionTypeDUReceipt")]
    [DetectionTypeSection(DetectionTypeSection.SpecificDocuments)] DUReceipt,

    [LocalizedDisplayName("DetectionTypeDUIdCard")]
    [DetectionTypeSection(DetectionTypeSection.SpecificDocuments)] DUIdCard,

    [LocalizedDisplayName("DetectionTypeDUW2")]
    [DetectionTypeSection(DetectionTypeSection.SpecificDocuments)] DUW2,

    [LocalizedDisplayName("DetectionTypeDUUtilityBill")]
    [DetectionTypeSection(DetectionTypeSection.SpecificDocuments)] DUUtilityBill,

    [LocalizedDisplayName("DetectionTypeDUPurchaseOrder")]
    [DetectionTypeSection(DetectionTypeSection.SpecificDocuments)] DUPurchaseOrder,

    /// <summary>
    /// ComputerVision has no DU prefix, yet its attribute places it in the SpecificDocuments
    /// section with the document models.
    /// </summary>
    [LocalizedDisplayName("DetectionTypeComputerVision")]
    [DetectionTypeSection(DetectionTypeSection.SpecificDocuments)] ComputerVision,

    [LocalizedDisplayName("DetectionTypeDUInvoiceAU")]
    [DetectionTypeSection(DetectionTypeSection.SpecificDocuments)] DUInvoiceAU,

    [LocalizedDisplayName("DetectionTypeDUInvoiceIndia")]
    [DetectionTypeSection(DetectionTypeSection.SpecificDocuments)] DUInvoiceIndia,

    [LocalizedDisplayName("DetectionTypeDURemittanceAdvice")]
    [DetectionTypeSection(DetectionTypeSection.SpecificDocuments)] DURemittanceAdvice,

    [LocalizedDisplayName("DetectionTypeDUVehicleTitle")]
    [DetectionTypeSection(DetectionTypeSection.SpecificDocuments)] DUVehicleTitle,

    [LocalizedDisplayName("DetectionTypeDUPackingList")]
    [DetectionTypeSection(DetectionTypeSection.SpecificDocuments)] DUPackingList,

    [LocalizedDisplayName("DetectionTypeDUW9")]
    [DetectionTypeSection(DetectionTypeSection.SpecificDocuments)] DUW9,

    [LocalizedDisplayName("DetectionTypeDU1040")]
    [DetectionTypeSection(DetectionTypeSection.SpecificDocuments)] DU1040,

    [LocalizedDisplayName("DetectionTypeDU4506t")]
    [DetectionTypeSection(DetectionTypeSection.SpecificDocuments)] DU4506t,

    [LocalizedDisplayName("DetectionTypeDU990")]
    [DetectionTypeSection(DetectionTypeSection.SpecificDocuments)] DU990,

    [LocalizedDisplayName("DetectionTypeDUAcord125")]
    [DetectionTypeSection(DetectionTypeSection.SpecificDocuments)] DUAcord125,

    [LocalizedDisplayName("DetectionTypeDUAcord126")]
    [DetectionTypeSection(DetectionTypeSection.SpecificDocuments)] DUAcord126,

    [LocalizedDisplayName("DetectionTypeDUAcord131")]
    [DetectionTypeSection(DetectionTypeSection.SpecificDocuments)] DUAcord131,

    [LocalizedDisplayName("DetectionTypeDUAcord140")]
    [DetectionTypeSection(DetectionTypeSection.SpecificDocuments)] DUAcord140,

    [LocalizedDisplayName("DetectionTypeDUAcord25")]
    [DetectionTypeSection(DetectionTypeSection.SpecificDocuments)] DUAcord25,

    [LocalizedDisplayName("DetectionTypeDUBankStatement")]
    [DetectionTypeSection(DetectionTypeSection.SpecificDocuments)] DUBankStatement,

    [LocalizedDisplayName("DetectionTypeDUBillLading")]
    [DetectionTypeSection(DetectionTypeSection.SpecificDocuments)] DUBillLading,

    [LocalizedDisplayName("DetectionTypeDUCheck")]
    [DetectionTypeSection(DetectionTypeSection.SpecificDocuments)] DUCheck,

    [LocalizedDisplayName("DetectionTypeDUFM1003")]
    [DetectionTypeSection(DetectionTypeSection.SpecificDocuments)] DUFM1003,

    [LocalizedDisplayName("DetectionTypeDUI9")]
    [DetectionTypeSection(DetectionTypeSection.SpecificDocuments)] DUI9,

    /// <summary>
    /// QuestionAnswer is the only member placed in SemiStructured, and that section uses the same
    /// label key, DetectionTypeQuestionAnswer, so the kind and its section show the same text.
    /// </summary>
    [LocalizedDisplayName("DetectionTypeQuestionAnswer")]
    [DetectionTypeSection(DetectionTypeSection.SemiStructured)] QuestionAnswer,

    /// <summary>
    /// GPT alone fills PlainText, and both use the label key DetectionTypeGPT.
    /// </summary>
    [LocalizedDisplayName("DetectionTypeGPT")]
    [DetectionTypeSection(DetectionTypeSection.PlainText)] GPT,

    /// <summary>
    /// KeyValue alone fills KeyValuePair; both use the label key DetectionTypeTextract, which does
    /// not follow the member name.
    /// </summary>
    [LocalizedDisplayName("DetectionTypeTextract")]
    [DetectionTypeSection(DetectionTypeSection.KeyValuePair)] KeyValue,

    /// <summary>
    /// SingleInput has neither a label key nor a section, and neither do the members from
    /// Transformation through FromDesktopData.
    /// </summary>
    SingleInput,

    /// <summary>
    /// Excel, Pdf, ExtractData and GoogleSheet carry label keys but no section attribute.
    /// </summary>
    [LocalizedDisplayName("DetectionTypeExcel")] Excel,

    [LocalizedDisplayName("DetectionTypePdf")] Pdf,

    [LocalizedDisplayName("DetectionTypeExtract")]
    ExtractData,

    [LocalizedDisplayName("DetectionTypeGoogleSheet")]
    GoogleSheet,
    Transformation,

    Manual,
    Auto,

    /// <summary>
    /// The selection in an open Word document or PowerPoint slide (the office integrations).
    /// </summary>
    WordDocument,
    PowerPointDocument,

    /// <summary>
    /// The kinds that the clipboard AI program (part 400) offers and reads besides the ones above: unknown or invalid
    /// choices, generic and table layouts, the universal extractor, the custom document models and row detection.
    /// </summary>
    Unknown,
    Invalid,
    Generic,
    Table,
    PdfTable,
    ListExtractor,
    RowDetection,
    FromDesktopData,

    /// <summary>
    /// Universal is the only member placed in SemistructuredTablesOrForms.
    /// </summary>
    [LocalizedDisplayName("DetectionTypeUniversal")]
    [DetectionTypeSection(DetectionTypeSection.SemistructuredTablesOrForms)] Universal,

    /// <summary>
    /// Semistructured and SemistructuredImage share the SemistructuredTabular section.
    /// </summary>
    [LocalizedDisplayName("DetectionTypeSemistructured")]
    [DetectionTypeSection(DetectionTypeSection.SemistructuredTabular)] Semistructured,

    [LocalizedDisplayName("DetectionTypeSemistructuredImage")]
    [DetectionTypeSection(DetectionTypeSection.SemistructuredTabular)] SemistructuredImage,

    [LocalizedDisplayName("DetectionTypeIXP")]
    [DetectionTypeSection(DetectionTypeSection.Custom)] IXP,

    [LocalizedDisplayName("DetectionTypeDocumentUnderstanding")]
    [DetectionTypeSection(DetectionTypeSection.Custom)] DocumentUnderstanding,

    /// <summary>
    /// ExtractBottomTable joins IXP and DocumentUnderstanding in the Custom section but has no
    /// label key of its own.
    /// </summary>
    [DetectionTypeSection(DetectionTypeSection.Custom)] ExtractBottomTable,
}

/// <summary>
/// Groups that DetectionType members join through their DetectionTypeSection attribute; only the
/// first four groups carry label keys of their own.
/// </summary>
internal enum DetectionTypeSection
{
    /// <summary>
    /// This section's key, SpecificDocuments, lacks the DetectionType prefix that most member-level
    /// keys carry.
    /// </summary>
    [LocalizedDisplayName("SpecificDocuments")]
    SpecificDocuments,
    [LocalizedDisplayName("DetectionTypeQuestionAnswer")]
    SemiStructured,
    [LocalizedDisplayName("DetectionTypeGPT")]
    PlainText,
    [LocalizedDisplayName("DetectionTypeTextract")]
    KeyValuePair,

    /// <summary>The sections of the clipboard AI program's type picker (part 400).</summary>
    None,
    /// <summary>
    /// Custom holds IXP, DocumentUnderstanding and ExtractBottomTable.
    /// </summary>
    Custom,
    PlainImage,
    SemistructuredTablesOrForms,
    SemistructuredTabular,
}
