using System;
using System.Activities.DesignViewModels;
using System.Activities.ViewModels.Interfaces;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using UiPath.Activities.System.Properties;
using UiPath.Core.Activities.DateModifications;

namespace UiPath.Core.Activities;

[ExcludeFromCodeCoverage]
internal class ModifyDateViewModel : DesignPropertiesViewModel
{
    public DesignInArgument<DateTime> SourceDate { get; set; }
    public DesignProperty<bool> FormatAsText { get; set; }
    public DesignProperty<DateFormat> PredefinedDateFormat { get; set; }
    public DesignInArgument<string> CustomDateFormat { get; set; }
    public DesignProperty<bool> UseCustomDateFormat { get; set; }
    public DesignOutArgument<DateTime> OutDate { get; set; }
    public DesignOutArgument<string> OutText { get; set; }
    public DesignProperty<string> RestrictedActivities { get; set; }

    public ModifyDateViewModel(IDesignServices services) : base(services)
    {
    }

    public override async ValueTask InitializeAsync(IEnumerable<DisplayPropertyValue> activityProperties = null)
    {
        await base.InitializeAsync(activityProperties);
        OutText.IsVisible = FormatAsText.Value;
        OutDate.IsVisible = !FormatAsText.Value;
    }

    public override async ValueTask<UpdateViewModelResult> UpdateAsync(string propertyName, object value)
    {
        var result = await base.UpdateAsync(propertyName, value);

        if (propertyName == nameof(FormatAsText))
        {
            OutDate.IsVisible = !(bool)value;
            OutText.IsVisible = (bool)value;
        }

        return result;
    }

    protected override ValueTask InitializeModelAsync()
    {
        RestrictedActivities.Value = "Body";
        RestrictedActivities.DisplayName = UiPath_System_Activities.AddActivityDisplayName;
        RestrictedActivities.IsVisible = true;
        RestrictedActivities.IsPrincipal = true;
        RestrictedActivities.DataSource = DataSourceBuilder<RestrictedActivity>.WithId(t => t.AssemblyQualifiedName)
           .WithLabel(t => t.DisplayName)
           .WithData(
                new[]
                {
                    new RestrictedActivity(
                        typeof(FindStartEndDateModification).AssemblyQualifiedName,
                        UiPath_System_Activities.ModifyDate_FindStartEnd),
                    new RestrictedActivity(
                        typeof(FindDayOfWeekDateModification).AssemblyQualifiedName,
                        UiPath_System_Activities.FindDayOfWeekDateModification),
                    new RestrictedActivity(
                        typeof(AddSubtractTimePeriodDateModification).AssemblyQualifiedName,
                        UiPath_System_Activities.ModifyDate_AddSubtractTimePeriod),
                }).Build();
        RestrictedActivities.Widget = new DefaultWidget { Type = "AddActivityWidget" };

        return base.InitializeModelAsync();
    }
}

public record RestrictedActivity(string AssemblyQualifiedName, string DisplayName);
