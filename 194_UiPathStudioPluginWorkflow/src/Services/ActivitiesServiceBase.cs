/*
 * Keeps an ordered in-memory list of activity entries and persists it to a toolbox file for
 * derived services. Load appends entries read from a file, all marked not allowed in the toolbox.
 * SetAllowedActivities then replaces matching entries with the caller's models and flags up to a
 * limit of them as allowed. Save writes the list back as one named category. The list is shared
 * through the protected _activities field, and file errors are only traced, never thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using System.IO;
using System.IO.Abstractions;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Toolbox;
using UiPath.Studio.Plugin.Workflow.Utilities;
using UiPath.Studio.Shared.Extensions;
using UiPath.Studio.Plugin.Workflow.Extensions;


namespace UiPath.Studio.Plugin.Workflow.Services
{
	internal abstract class ActivitiesServiceBase : IActivitiesService
	{
		/// <summary>
		/// Pairs an activity model with whether it may appear in the toolbox.
		/// </summary>
		internal class PersistentActivityModel
		{
			internal bool AllowedInToolbox { get; set; }
			internal ActivityModel Model { get; set; }
		}

		internal sealed class UniqueLinkedList<T> : LinkedList<T> where T : PersistentActivityModel
		{
			/// <summary>
			/// Passes RemoveAll a predicate matching any entry with the same ClassName (ordinal
			/// comparison), then puts newActivity at the front, so the newest entry for a class
			/// leads the list.
			/// </summary>
			public void AddFirstUnique(T newActivity)
			{
				this.RemoveAll(activity => string.Equals(activity.Model.ClassName, newActivity.Model.ClassName));
				AddFirst(newActivity);
			}
		}

		// If you update field type, make sure to update UniqueLinkedList<> with new type in method AddFirstUnique
		protected UniqueLinkedList<PersistentActivityModel> _activities = new UniqueLinkedList<PersistentActivityModel>();
		private readonly IFileSystem _fileSystem;

		protected ActivitiesServiceBase(IFileSystem fileSystem)
		{
			_fileSystem = fileSystem ?? throw new ArgumentNullException(nameof(fileSystem));
		}

		public abstract void Initialize();

		public abstract IReadOnlyCollection<ActivityModel> GetCurrentActivities();

		public void SetAllowedActivities(IReadOnlyCollection<ActivityModel> allowedActivities, int maxActivities = int.MaxValue)
		{
			// A null or empty allowed set leaves every entry untouched.
			if (allowedActivities?.Any() != true)
			{
				return;
			}

			for (var i = 0; i < _activities.Count; i++)
			{
				// ElementAt walks the linked list from its head on each pass, so this loop is
				// quadratic in the list length.
				var activity = _activities.ElementAt(i);
				var match = allowedActivities.FirstOrDefault(f => ActivityModelHelper.NameWithNamespace(f.ClassName) == ActivityModelHelper.NameWithNamespace(activity.Model.ClassName));
				if (match == null)
				{
					match = allowedActivities.FirstOrDefault(f => string.Equals(f.Name, activity.Model.Name));
					// The Name fallback is used only when the model found by Name has the class
					// name "MissingClassName"; any other outcome skips the entry.
					if ((match == null) || (ActivityModelHelper.NameWithNamespace(match.ClassName) != "MissingClassName"))
					{
						continue;
					}
				}

				// Only replaced entries count against the limit: with maxActivities = 2 and three
				// matches, the first two are allowed and the third is not.
				var persistentActivity = new PersistentActivityModel { Model = match, AllowedInToolbox = maxActivities > 0 };

				// Find locates the node holding this entry, so the node stays in place and only
				// its value changes.
				_activities.Find(activity).Value = persistentActivity;
				maxActivities--;
			}
		}

		protected void Load(string filePath, bool sortedCategoryModel = true)
		{
			// A missing file is a silent no-op.
			if (!_fileSystem.File.Exists(filePath)) return;

			StreamReader sr = null;

			try
			{
				sr = new StreamReader(_fileSystem.File.OpenRead(filePath));
			}
			catch (Exception e)
			{
				Trace.TraceError(e.ToString());
				return;
			}

			using (sr)
			{
				try
				{
					// Categories are flattened one level, and only ActivityModel children are
					// kept.
					var allPersistedActivities = ToolboxItemsSerializer.Deserialize(sr, sortedCategoryModel).SelectMany(c => c.Children)
					  .Where(c => c is ActivityModel).Cast<ActivityModel>();
					foreach (var activity in allPersistedActivities)
					{
						var persistentActivity = new PersistentActivityModel { Model = activity, AllowedInToolbox = false };
						// Entries are appended, not replacing earlier ones. Because the query runs
						// during the loop, entries added before a deserialization error stay in
						// the list.
						_activities.AddLast(persistentActivity);
					}
				}
				catch (Exception e)
				{
					Trace.TraceError(e.ToString());
				}
			}
		}

		protected void Save(string key, string filePath, bool sortedCategoryModel = true)
		{
			// All entries go under one category named key, using a sorted or unsorted child
			// collection as requested.
			var category = sortedCategoryModel ? new CategoryModel(key, new SortedUniqueCategoryModelCollectionFactory()) : new CategoryModel(key, new UnsortedCategoryModelCollectionFactory());

			foreach (var activity in _activities)
			{
				// A stripped copy with only Name and the namespaced class name is saved, not the
				// full model.
				category.AddChild(new ActivityModel
				{
					Name = activity.Model.Name,
					ClassName = ActivityModelHelper.NameWithNamespace(activity.Model.ClassName)
				});
			}

			try
			{
				// FileMode.Create replaces any existing file.
				using (var sw = new StreamWriter(_fileSystem.File.Open(filePath, System.IO.FileMode.Create, System.IO.FileAccess.ReadWrite)))
				{
					ToolboxItemsSerializer.Serialize(sw, category);
					sw.Flush();
				}
			}
			catch (Exception e)
			{
				Trace.TraceError(e.ToString());
			}
		}
	}
}
