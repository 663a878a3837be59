/*
 * Design-time view model that previews adding or subtracting an amount of time from a date.
 * InitializeModel sets the display order of the fields and fills the unit picker from a filtered
 * enum list with localized labels. ValidatePreviewParameters gates ProcessPreview: the base check
 * runs first, then AmountOfTime must resolve to a literal integer. ProcessPreview then shifts the
 * source date by the chosen amount and unit and returns the result as one formatted string.
 */
using System;
using System.Collections.Generic;
using System.Activities.DesignViewModels;
using System.Activities.ViewModels.Interfaces;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using UiPath.Core.Activities;
using UiPath.Core.Activities.DateTimeUtilities;
using UiPath.Core.Activities.Storage;
using UiPath.Activities.System.Date;
using UiPath.Activities.System.Properties;
using UiPath.Robot.Activities.Api;
using UiPath.Shared.Activities;
using UiPath.Shared.Activities.Services;
using UiPath.Shared.Contracts;
using UiPath.Shared.Contracts.Private;

namespace UiPath.Activities.System.Workflow.ViewModels
{
	[ExcludeFromCodeCoverage]
	internal sealed class AddOrSubtractFromDateViewModel : DateHandlingActivitiesBaseViewModel<DateTime>
	{
		public AddOrSubtractFromDateViewModel(IDesignServices services) : base(services)
		{
		}

		public DesignProperty<AddOrSubtractFromDate.DateOperations> SelectedOperation { get; set; }

		public DesignProperty<UnitsOfTime> UnitOfTime { get; set; }
        
		public DesignInArgument<int> AmountOfTime { get; set; }

		protected override void InitializeModel()
		{
			base.InitializeModel();
			
			// Source gets 0 and SelectedOperation gets 1; the counter is not advanced after
			// UnitOfTime, so UnitOfTime and AmountOfTime both receive 2.
			var orderCount = 0;
			// Source
			Source.OrderIndex = orderCount++;
			// SelectedOperation
			SelectedOperation.OrderIndex = orderCount++;
			SelectedOperation.Widget = new DefaultWidget
			{
				Type = "RadioGroup"
			};
			// UnitOfTime
			UnitOfTime.OrderIndex = orderCount;
			// Each option's id is the enum member name, for example "Days", and its label is the
			// localized plural text.
			UnitOfTime.DataSource = DataSourceBuilder<UnitsOfTime>
				.WithId(t => t.ToString())
				.WithLabel(t => GetTimeUnitTranslation(t))
				.WithData(GetOrderedUnitsOfTime())
				.Build();
			// AmountOfTime
			AmountOfTime.OrderIndex = orderCount;
		}

		/// <summary>
		/// Keeps enum declaration order but drops Quarters and DayOfTheWeek, which
		/// GetTimeUnitTranslation has no case for and would throw on.
		/// </summary>
		private static IReadOnlyList<UnitsOfTime> GetOrderedUnitsOfTime()
		{
			var set = Enum.GetValues(typeof(UnitsOfTime)).Cast<UnitsOfTime>().ToList();
			// List.Remove drops the first match and returns false, without throwing, if the value
			// is absent.
			set.Remove(UnitsOfTime.Quarters);
			set.Remove(UnitsOfTime.DayOfTheWeek);
			return set;
		}

		private static string GetTimeUnitTranslation(UnitsOfTime timeUnit)
		{
			// Any unit outside these seven cases throws NotImplementedException.
			return timeUnit switch
			{
				UnitsOfTime.Seconds => UiPath_System_Activities.DateTime_UnitOfTimeSeconds_Plural,
				UnitsOfTime.Minutes => UiPath_System_Activities.DateTime_UnitOfTimeMinutes_Plural,
				UnitsOfTime.Hours => UiPath_System_Activities.DateTime_UnitOfTimeHours_Plural,
				UnitsOfTime.Days => UiPath_System_Activities.DateTime_UnitOfTimeDays_Plural,
				UnitsOfTime.Weeks => UiPath_System_Activities.DateTime_UnitOfTimeWeeks_Plural,
				UnitsOfTime.Months => UiPath_System_Activities.DateTime_UnitOfTimeMonths_Plural,
				UnitsOfTime.Years => UiPath_System_Activities.DateTime_UnitOfTimeYears_Plural,
				_ => throw new NotImplementedException(),
			};
		}

		protected override List<string> ProcessPreview()
		{
			var rez = new List<string>();
			// OutDate
			var date = Source.Value.GetInArgumentValue();
			// The two .Value reads on nullable results throw InvalidOperationException when null;
			// a null AmountOfTime is turned away earlier by ValidatePreviewParameters.
			var resultDate =
				AddOrSubtractFromDate.ModifyDateByTimeSpan(date!.Value, UnitOfTime.Value, AmountOfTime.Value.GetInArgumentValue()!.Value, SelectedOperation.Value);
			// "F" is the current culture's full date with long time pattern.
			rez.Add(resultDate.ToString("F"));
			return rez;
		}
		protected override PreviewParametersValidationResult ValidatePreviewParameters()
		{
			var baseResult = base.ValidatePreviewParameters();
			if (baseResult != PreviewParametersValidationResult.AllParametersValid)
				return baseResult;
			var amountOfTime = AmountOfTime.Value.GetInArgumentValue();
			if (amountOfTime == null)
			{
				// A null amount that has expression text is only known at run time, so it is
				// reported as an expression rather than as a missing parameter.
				return string.IsNullOrEmpty(AmountOfTime.Value.GetExpressionText())
					? PreviewParametersValidationResult.MissingRequiredParameters
					: PreviewParametersValidationResult.FoundParametersWithExpression;
			}

			return PreviewParametersValidationResult.AllParametersValid;
		}
	}
}
