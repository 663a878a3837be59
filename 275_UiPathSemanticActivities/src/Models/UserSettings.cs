/*
 * Stores one user's UI preferences as a Newtonsoft.Json-serialized object: tutorial progress,
 * window positions, shortcuts, toolbar and mapper panel state, and update channel. Window
 * positions and shortcuts live in dictionaries that stay null until the first Set call creates
 * them, and their getters return null for a missing dictionary or key. The four collections marked
 * with NullValueHandling.Ignore are left out of the JSON while null.
 */
using System.Collections.Generic;
using System.Drawing;

using Newtonsoft.Json;

using UiPath.Semantic.Activities.Enums;

namespace UiPath.Semantic.Activities.Models
{
	internal class UserSettings
	{
		public long FirstTimeTutorial { get; set; }

		public string FirstTimeMapperTutorialSteps { get; set; }

		public long FirstTimeExtractorsTutorial { get; set; }

		public int NumberOfOpenedMappersWithExtractorsPanel { get; set; }

		public int NumberOfChangedExtractors { get; set; }

		public bool WatchedTransformationsVideoTutorial { get; set; }

		public bool WatchedExtractorsPanelVideoTutorial { get; set; }

		public int[] MessageIds { get; set; }

		/// <summary>
		/// Ignore drops the member from the output when null and leaves the property untouched when
		/// the JSON holds null.
		/// </summary>
		[JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
		public long[] TrialNotifications { get; set; }

		[JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
		public Dictionary<string, Point> WindowPositions { get; set; }

		[JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
		public Dictionary<int, string> Shortcuts { get; set; }

		[JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
		public DUModel[] DUModels { get; set; }

		public bool EnableExtractTable { get; set; }

		public bool KeepToolbarOpen { get; set; }

		/// <summary>
		/// Stays Stable when the stored JSON lacks this member, since the initializer runs before
		/// deserialization fills properties.
		/// </summary>
		public AutoUpdateChannel AutoUpdateChannel { get; set; } = AutoUpdateChannel.Stable;

		public bool AlwaysShowDataMapper { get; set; }

		/// <summary>Whether the toolbar hides itself once a paste is done.</summary>
		public bool AutohideAfterPaste { get; set; }

		/// <summary>The mapper's copied data panel as the user left it: open or not, its tab and its width.</summary>
		public bool MapperCopiedDataIsExpanded { get; set; }

		public int MapperCopiedDataSelectedTabId { get; set; }

		public int MapperCopiedDataWidth { get; set; }

		/// <summary>How often the user played the extractors panel's and the transformations' tutorial videos.</summary>
		public int WatchedExtractorsPanelVideoTutorialCount { get; set; }

		public int WatchedTransformationsVideoTutorialCount { get; set; }

		/// <summary>
		/// Returns a nullable Point so a missing position differs from a stored Point.Empty.
		/// </summary>
		public Point? GetWindowPosition(string windowType)
		{
			if (WindowPositions != null && WindowPositions.ContainsKey(windowType))
			{
				return WindowPositions[windowType];
			}
			return null;
		}

		public void SetWindowPosition(string windowType, Point point)
		{
			if (WindowPositions == null)
			{
				WindowPositions = new Dictionary<string, Point>();
			}
			// The indexer adds or overwrites, so setting a position twice keeps the last one.
			WindowPositions[windowType] = point;
		}

		public string GetShortcuts(int shortcutId)
		{
			if (Shortcuts != null && Shortcuts.ContainsKey(shortcutId))
			{
				return Shortcuts[shortcutId];
			}
			return null;
		}

		public void SetShortcuts(int shortcutId, string shortcut)
		{
			if (Shortcuts == null)
			{
				Shortcuts = new Dictionary<int, string>();
			}
			// Same lazy creation and overwrite rule as window positions, keyed by shortcut id.
			Shortcuts[shortcutId] = shortcut;
		}
	}
}
