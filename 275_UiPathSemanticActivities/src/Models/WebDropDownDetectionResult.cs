/*
 * Immutable result of detecting a web dropdown: its id, its items, and whether it loads lazily and
 * had auto-selected, all set by the constructor.
 */
namespace UiPath.Semantic.Activities.Models
{
	internal class WebDropDownDetectionResult
	{
		public string Id { get; }

		public string[] Items { get; }

		public bool IsLazy { get; }

		public bool HasAutoSelected { get; }

		public WebDropDownDetectionResult(string id, string[] items, bool isLazy, bool hasAutoSelected)
		{
			Id = id;
			Items = items;
			IsLazy = isLazy;
			HasAutoSelected = hasAutoSelected;
		}
	}
}
