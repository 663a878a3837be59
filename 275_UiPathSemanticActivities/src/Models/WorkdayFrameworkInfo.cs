/*
 * Framework info that carries only a select type, through IDOMFrameworkInfo.
 */
namespace UiPath.Semantic.Activities.Models
{
	internal class WorkdayFrameworkInfo : IDOMFrameworkInfo
	{
		public WorkdaySelectType SelectType { get; set; }
	}
}
