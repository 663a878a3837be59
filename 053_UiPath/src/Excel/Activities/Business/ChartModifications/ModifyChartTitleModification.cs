/*
 * Turns title settings into a queued chart-title change, checking them twice. At design time a
 * shown title must have a bound argument. At run time it must also evaluate to text that is not
 * blank.
 */
using System.Activities;
using System.ComponentModel;
using UiPath.Excel.Activities.Properties;
using UiPath.Shared.Activities;

namespace UiPath.Excel.Activities.Business.ChartModifications;

public class ModifyChartTitleModification : BaseChartModification
{
    [LocalizedCategory(nameof(Resources.Options))]
    [LocalizedDisplayName(nameof(Resources.ModifyChartTitleModification_ShowTitle))]
    [DefaultValue(true)]
    public bool ShowTitle { get; set; } = true;

    [LocalizedCategory(nameof(Resources.Input))]
    [LocalizedDisplayName(nameof(Resources.ModifyChartTitleModification_Title))]
    public InArgument<string> Title { get; set; }

    /// <summary>
    /// Design-time check; it sees only whether Title is bound, not its value.
    /// </summary>
    protected override void CacheMetadata(NativeActivityMetadata metadata)
    {
        base.CacheMetadata(metadata);

        if (ShowTitle && Title.IsEmpty())
        {
            metadata.AddValidationError(UiPath_Excel_Activities.ModifyChartTitle_NoTitleError);
        }
    }

    protected override void ValidateArguments(ActivityContext context)
    {
        // Run-time check: a title of only spaces is rejected here when ShowTitle is true.
        if (ShowTitle && Title.Get(context).IsNullOrWhiteSpace())
        {
            throw new ArgumentException(UiPath_Excel_Activities.ModifyChartTitle_NoTitleError);
        }
    }

    protected override void ExecuteDoWork(ActivityContext context, UpdateChartXDescriptor descriptor)
    {
        // With ShowTitle false the title may be null and is still passed along.
        descriptor.ChartModifications.Add(new ModifyChartTitleModificationModel(Title.Get(context), ShowTitle));
    }
}
