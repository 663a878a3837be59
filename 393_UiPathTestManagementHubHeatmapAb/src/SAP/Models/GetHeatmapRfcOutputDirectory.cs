/*
 * One row of the FINAL_HEATMAP table for a transaction code, mapped by SapCo2 through the RFC name
 * in each RfcEntityProperty. Every column, counts and ratios included, is a string, so numeric use
 * needs parsing, and the default empty string does not parse as a number.
 */
using System.ComponentModel.DataAnnotations.Schema;
using SapCo2.Abstraction.Attributes;
using UiPath.TestManagementHub.Heatmap.Abstractions.Enums;

namespace UiPath.TestManagementHub.Heatmap.Abstractions.SAP.Models;

public class GetHeatmapRfcOutputDirectory
{
    [RfcEntityProperty("TCODE", Description = "Sap Transaction Code")]
    public string TCode { get; set; } = string.Empty;

    /// <summary>
    /// Raw counts sent as text: USERS, DIALOGS, EXE_TIME and DEVELOP_OBJECTS. SapDataModelLite has
    /// ulong fields for users, dialogs, execution time and development objects.
    /// </summary>
    [RfcEntityProperty("USERS", Description = "Users Count")]
    public string Users { get; set; } = string.Empty;

    [RfcEntityProperty("DIALOGS", Description = "Dialogs Count")]
    public string Dialogs { get; set; } = string.Empty;

    [RfcEntityProperty("EXE_TIME", Description = "Execution Time by Transaction")]
    public string ExecutionTime { get; set; } = string.Empty;

    [RfcEntityProperty("DEVELOP_OBJECTS", Description = "Develop Objects")]
    public string DevelopObjects { get; set; } = string.Empty;

    /// <summary>
    /// Per-measure ratios as text, one for each counted column plus INTENSITY_RATIO; FINAL_RATIO is
    /// kept separately below.
    /// </summary>
    [RfcEntityProperty("USER_RATIO", Description = "User Ratio")]
    public string UserRatio { get; set; } = string.Empty;

    [RfcEntityProperty("DIALOG_RATIO", Description = "Dialog Ratio")]
    public string DialogRatio { get; set; } = string.Empty;

    [RfcEntityProperty("EXE_RATIO", Description = "Execution Ratio")]
    public string ExecutionRatio { get; set; } = string.Empty;

    [RfcEntityProperty("DEV_OBJ_RATIO", Description = "Develop Objects Ratio")]
    public string DevelopObectsRatio { get; set; } = string.Empty;

    [RfcEntityProperty("INTENSITY_RATIO", Description = "Intensity Ratio")]
    public string IntensityRatio { get; set; } = string.Empty;

    /// <summary>
    /// FINAL_RATIO as text; SapDataModelLite and SapHeatmapEncapsulatedModel each hold a
    /// FinalRating as double.
    /// </summary>
    [RfcEntityProperty("FINAL_RATIO", Description = "Final Ratio")]
    public string FinalRatio { get; set; } = string.Empty;

    /// <summary>
    /// The activity, module and organisational columns are descriptive text with no numeric
    /// meaning.
    /// </summary>
    [RfcEntityProperty("TYPE_OF_ACTIVITY", Description = "Type Of Activity")]
    public string TypeOfActivity { get; set; } = string.Empty;

    [RfcEntityProperty("ACTIVITY", Description = "Activity")]
    public string Activity { get; set; } = string.Empty;

    [RfcEntityProperty("MODULE_NAME", Description = "Module Name")]
    public string ModuleName { get; set; } = string.Empty;

    [RfcEntityProperty("DEPARTMENT", Description = "Department")]
    public string Department { get; set; } = string.Empty;

    [RfcEntityProperty("ROLE", Description = "Role")]
    public string Role { get; set; } = string.Empty;

    [RfcEntityProperty("BUSINESS_AREA", Description = "Business Area")]
    public string BusinessArea { get; set; } = string.Empty;


}
