/*
 * Turns axis-title settings into a queued chart change. At design time it needs Title bound when
 * the title is shown. At run time it needs a non-empty value.
 */
using System.Activities;
using System.ComponentModel;
using UiPath.Excel.Activities.Properties;
using UiPath.Shared.Activities;

namespace UiPath.Excel.Activities.Business.ChartModifications;

public class UpdateAxisTitleModification : BaseChartModification
{
    [LocalizedCategory(nameof(Resources.Options))]
    [LocalizedDisplayName(nameof(Resources.UpdateAxisTitle_Axis))]
    [DefaultValue(AxisOrientation.Horizontal)]
    public AxisOrientation Axis { get; set; }

    [LocalizedCategory(nameof(Resources.Options))]
    [LocalizedDisplayName(nameof(Resources.UpdateAxisTitle_ShowTitle))]
    public bool ShowTitle { get; set; }

    [LocalizedCategory(nameof(Resources.Input))]
    [LocalizedDisplayName(nameof(Resources.UpdateAxisTitle_Title))]
    public InArgument<string> Title { get; set; }

    protected override void ValidateArguments(ActivityContext context)
    {
        // IsNullOrEmpty lets a title of only spaces through here.
        if (ShowTitle && Title.Get(context).IsNullOrEmpty())
        {
            throw new ArgumentException(UiPath_Excel_Activities.UpdateAxisTitle_TitleNotSetError);
        }
    }

    /// <summary>
    /// Design-time check; it sees only whether Title is bound.
    /// </summary>
    protected override void CacheMetadata(NativeActivityMetadata metadata)
    {
        base.CacheMetadata(metadata);
        if (ShowTitle && Title.IsEmpty())
        {
            metadata.AddValidationError(UiPath_Excel_Activities.UpdateAxisTitle_TitleNotSetError);
        }
    }

    protected override void ExecuteDoWork(ActivityContext context, UpdateChartXDescriptor descriptor)
    {
        // Read even when ShowTitle is false; a null result is passed on unchanged.
        var title = Title.Get(context);
        descriptor.ChartModifications.Add(new UpdateAxisTitleModificationModel(ShowTitle, title, Axis));
    }
}
