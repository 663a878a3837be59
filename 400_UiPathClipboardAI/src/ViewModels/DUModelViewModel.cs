/*
 * Holds the editable settings of one Document Understanding model entry and keeps the dependent
 * project and extractor lists in step as the user types. A new entry starts in edit mode. One
 * built from a stored DUModel starts read-only, and the setters of Url, ApiKey and ProjectId only
 * start discovery while IsEditing is true. A change to Url or ApiKey runs SyncProjects, which
 * fetches projects through the discovery service and then calls SyncExtractors. A change to
 * ProjectId runs SyncExtractors directly, and changes to ExtractorId or DetectionType run
 * SyncDisplayName. Both discovery methods share IsDiscovering and return without fetching while it
 * is set, and StartEditing snapshots the values with ToModel so CancelEditing can restore them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using UiPath.Semantic.Activities.Enums;
using UiPath.Semantic.Activities.Models;
using UiPath.Shared.Activities.Design;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.Shared.Extensions;
using UiPath.UIAutomationNext.Activities.Design.ViewModels;
using UiPath.Semantic.Activities.Attributes;
using UiPath.Shared;
using System.Windows.Input;
using System.Diagnostics;
using UiPath.ClipboardAI.Properties;

namespace UiPath.ClipboardAI.ViewModels;

internal class DUModelViewModel : BaseViewModel
{
	#region Private Members

	private readonly IDocumentUnderstandingDiscoveryService _duDiscoveryService;
	private DetectionType _detectionType;
	private string _url;
	private string _apiKey;
	private string _displayName;
	private string _ocrUrl;
	private string _ocrApiKey;
	private string _projectId;
	private string _projectName;
	private string _extractorId;
	private string _extractorName;
	private IReadOnlyCollection<KeyValuePair<string, string>> _projects = Array.Empty<KeyValuePair<string, string>>();
	private IReadOnlyCollection<KeyValuePair<string, string>> _extractors = Array.Empty<KeyValuePair<string, string>>();
	/// <summary>
	/// Snapshot taken by StartEditing and reloaded by CancelEditing. It is null until editing of an
	/// existing entry starts.
	/// </summary>
	private DUModel _originalValues;
	private bool _isDiscovering;

	/// <summary>
	/// Built once: every DetectionType whose section attribute marks it as Custom, except
	/// ExtractBottomTable.
	/// </summary>
	private static readonly List<LocalizedEnum> s_customDUModelTypes =
		LocalizedEnum<DetectionType>.GetLocalizedValues(predicate: (d) => d.TryGetAttribute<DetectionTypeSectionAttribute>(out var attr) && attr.Section == DetectionTypeSection.Custom && d != DetectionType.ExtractBottomTable);

	#endregion

	#region Constructors

	public DUModelViewModel(IDocumentUnderstandingDiscoveryService duDiscoveryService, DUModel model = null)
	{
		_duDiscoveryService = duDiscoveryService;
		// New entries start editable with a fresh Id. If a model is passed, LoadFromModel then
		// replaces the Id and switches the entry back to read-only.
		IsEditing = true;
		Id = Guid.NewGuid().ToString();
		DetectionType = DetectionType.IXP;
		EditCommand = new Command(StartEditing);
		CancelCommand = new Command(CancelEditing);

		RemoveCommand = new Command(() =>
		{
			Removed?.Invoke(this, EventArgs.Empty);
		});

		if (model != null)
			LoadFromModel(model);
	}
	#endregion

	#region Public Members

	public ICommand RemoveCommand { get; set; }

	public ICommand EditCommand { get; }

	public ICommand CancelCommand { get; }

	/// <summary>
	/// The label follows the visibility state: tenant wording once a project is selected, plain URL
	/// wording in OCR mode, and the combined wording while neither applies.
	/// </summary>
	public string UrlLabel
	{
		get
		{
			if (IsProjectVisible)
				return UiPath_ClipboardAI.TenantUrl;

			if (IsOcrVisible)
				return UiPath_ClipboardAI.Url;

			return UiPath_ClipboardAI.ApiOrTenantUrl;
		}
	}

	public string ApiKeyLabel
	{
		get
		{
			if (IsProjectVisible)
				return UiPath_ClipboardAI.PAT;

			if (IsOcrVisible)
				return UiPath_ClipboardAI.APIKey;

			return UiPath_ClipboardAI.APIKeyOrPAT;
		}
	}

	public string Id { get; private set; }
	public bool IsExisting { get; private set; }
	public bool IsEditing { get; private set; }
	public DetectionType DetectionType
	{
		get => _detectionType;
		set
		{
			if (SetIfChanged(value, ref _detectionType) && IsEditing)
				SyncDisplayName();
		}
	}

	/// <summary>
	/// Url and ApiKey both feed project discovery, so editing either one refetches the project
	/// list. While the entry is read-only, the value is only stored.
	/// </summary>
	public string Url
	{
		get => _url;
		set
		{
			if (SetIfChanged(value, ref _url) && IsEditing)
				SyncProjects();
		}
	}

	public string DisplayName
	{
		get => _displayName;
		set => SetIfChanged(value, ref _displayName);
	}

	public string ApiKey
	{
		get => _apiKey;
		set
		{
			if (SetIfChanged(value, ref _apiKey) && IsEditing)
				SyncProjects();
		}
	}


	public string OcrUrl
	{
		get => _ocrUrl;
		set => SetIfChanged(value, ref _ocrUrl);
	}

	public string OcrApiKey
	{
		get => _ocrApiKey;
		set => SetIfChanged(value, ref _ocrApiKey);
	}

	public string ProjectId
	{
		get => _projectId;
		set
		{
			if (SetIfChanged(value, ref _projectId) && IsEditing)
				SyncExtractors();
		}
	}

	public string ProjectName
	{
		get => _projectName;
		private set => SetIfChanged(value, ref _projectName);
	}

	public IReadOnlyCollection<KeyValuePair<string, string>> Projects
	{
		get => _projects;
		private set => SetIfChanged(value, ref _projects);
	}

	public IReadOnlyCollection<KeyValuePair<string, string>> Extractors
	{
		get => _extractors;
		private set => SetIfChanged(value, ref _extractors);
	}

	public string ExtractorName
	{
		get => _extractorName;
		private set => SetIfChanged(value, ref _extractorName);
	}

	public string ExtractorId
	{
		get => _extractorId;
		set
		{
			if (SetIfChanged(value, ref _extractorId) && IsEditing)
				SyncDisplayName();
		}
	}
	/// <summary>
	/// IsEnabled is derived from this flag, so its change is raised here too.
	/// </summary>
	public bool IsDiscovering
	{
		get => _isDiscovering;
		set
		{
			if (SetIfChanged(value, ref _isDiscovering))
				OnPropertyChanged(nameof(IsEnabled));
		}
	}

	public event EventHandler Removed;
	public bool IsEnabled => !IsDiscovering;
	/// <summary>
	/// The value is 1 while the key box is shown and 3 otherwise.
	/// </summary>
	public int UrlColSpan => IsApiKeyVisible ? 1 : 3;
	/// <summary>
	/// The key box shows once a URL exists and either discovery found no projects or a key is
	/// already entered. During discovery Projects is null, so the comparison with 0 is false and
	/// the box stays hidden unless it already holds a key.
	/// </summary>
	public bool IsApiKeyVisible => !string.IsNullOrWhiteSpace(_url) && (_projects?.Count == 0 || !string.IsNullOrWhiteSpace(ApiKey));
	public bool IsProjectVisible => !string.IsNullOrWhiteSpace(_url) && !string.IsNullOrWhiteSpace(_projectId);
	/// <summary>
	/// OCR mode means a key is present but no project is selected.
	/// </summary>
	public bool IsOcrVisible => !IsProjectVisible && !string.IsNullOrWhiteSpace(_apiKey);
	public bool IsTypeVisible => IsProjectVisible || IsOcrVisible;
	public bool IsDisplayNameVisible => IsTypeVisible && DetectionType == DetectionType.IXP;
	public IEnumerable<LocalizedEnum> CustomDUModelTypes => s_customDUModelTypes;

	/// <summary>
	/// Trims every string; null values stay null. The result is used both as the saved model and as
	/// the edit snapshot.
	/// </summary>
	public DUModel ToModel()
	{
		return new DUModel
		{
			Id = this.Id,
			Type = this.DetectionType,
			ApiKey = this.ApiKey?.Trim(),
			Url = this.Url?.Trim(),
			DisplayName = this.DisplayName?.Trim(),
			OcrUrl = this.OcrUrl?.Trim(),
			OcrApiKey = this.OcrApiKey?.Trim(),
			ProjectId = this.ProjectId?.Trim(),
			ProjectName = this.ProjectName?.Trim(),
			ExtractorId = this.ExtractorId?.Trim(),
			ExtractorName = this.ExtractorName?.Trim()
		};
	}
	#endregion

	#region Helpers

	/// <summary>
	/// IsEditing is cleared before any setter runs, so loading values starts no project or
	/// extractor discovery.
	/// </summary>
	private void LoadFromModel(DUModel model)
	{
		IsExisting = true;
		IsEditing = false;
		this.Id = model.Id;
		this.DisplayName = model.DisplayName;
		this.ApiKey = model.ApiKey;
		this.Url = model.Url;
		this.DetectionType = model.Type;
		this.OcrUrl = model.OcrUrl;
		this.OcrApiKey = model.OcrApiKey;
		this.ProjectId = model.ProjectId;
		this.ProjectName = model.ProjectName;
		this.ExtractorId = model.ExtractorId;
		this.ExtractorName = model.ExtractorName;
	}

	private void StartEditing()
	{
		if (!IsExisting || IsEditing)
			return;

		_originalValues = ToModel();

		IsEditing = true;

		// The lists are empty after a read-only load, so a stored project triggers rediscovery to
		// refill them and check the selection.
		if (!string.IsNullOrWhiteSpace(ProjectId))
			SyncProjects();

		// IsEditing has no notifying setter, so its change is raised by hand.
		OnPropertyChanged(nameof(IsEditing));
	}

	private void CancelEditing()
	{
		if (!IsExisting || !IsEditing)
			return;

		_extractors = Array.Empty<KeyValuePair<string, string>>();
		_projects = Array.Empty<KeyValuePair<string, string>>();
		// Editing is switched off before the snapshot is reloaded, so restoring Url, ApiKey and
		// ProjectId starts no discovery.
		IsEditing = false;
		LoadFromModel(_originalValues);
		OnPropertyChanged(nameof(IsEditing));
		RefreshVisibilityProperties();
	}

	/// <summary>
	/// For any type other than IXP, the display name is the type's own display name. A missing
	/// ExtractorId yields a default pair whose Value is null, so the current ExtractorName is kept.
	/// </summary>
	private void SyncDisplayName()
	{
		if (DetectionType != DetectionType.IXP)
			this.DisplayName = this.DetectionType.GetDisplayName();

		if (_extractors?.FirstOrDefault(x => x.Key == _extractorId).Value is string extractorName && !string.IsNullOrWhiteSpace(extractorName))
			ExtractorName = extractorName;

		OnPropertyChanged(nameof(IsDisplayNameVisible));
	}

	private async void SyncProjects()
	{
		if (IsDiscovering)
			return;

		if (!string.IsNullOrWhiteSpace(_url))
		{
			// The earlier selection is remembered so it can be kept if the new list still contains
			// it.
			var currentProject = _projectId;
			IsDiscovering = true;
			Projects = null;
			var url = _url;

			// The URL is cut before "/du_/", so "host/tenant/du_/api" becomes "host/tenant". An
			// index of 0 leaves it unchanged.
			var index = url.IndexOf("/du_/", StringComparison.OrdinalIgnoreCase);
			if (index > 0)
				url = url.Substring(0, index);

			try
			{
				var projects = await _duDiscoveryService.GetProjectsAsync(new DUModel { Url = url, ApiKey = _apiKey }, CancellationToken.None);
				if (projects.Count > 0)
				{
					Projects = projects;
					OcrUrl = null;
					OcrApiKey = null;

					// The shortened URL is written to the field and announced without going
					// through the setter and its discovery call.
					if (url != _url)
					{
						_url = url;
						OnPropertyChanged(nameof(Url));
					}

					// If the selection changed during the fetch but the earlier project is still
					// listed, it is restored. If the earlier project is not listed, the first one
					// is chosen. The ProjectId setter's SyncExtractors returns early here because
					// IsDiscovering is still set.
					if (_projectId != currentProject && projects.Any(x => x.Key == currentProject))
						ProjectId = currentProject;
					else if (projects.All(x => x.Key != currentProject))
						ProjectId = projects.Select(x => x.Key).FirstOrDefault();

					// The flag must be cleared before SyncExtractors, which returns at once while
					// it is set.
					IsDiscovering = false;
					OnPropertyChanged(nameof(ProjectId));
					RefreshVisibilityProperties();
					SyncExtractors();
					return;
				}
			}
			catch (Exception ex)
			{
				ex.Trace(TraceEventType.Error);
			}
		}

		// Reached for a blank URL, an empty result or a failed call. With a non-blank URL the flag
		// is still set here, so clearing ProjectId starts no extractor fetch.
		Projects = Array.Empty<KeyValuePair<string, string>>();
		Extractors = Array.Empty<KeyValuePair<string, string>>();
		ProjectId = null;
		ExtractorId = null;
		RefreshVisibilityProperties();
		IsDiscovering = false;
	}

	private void RefreshVisibilityProperties()
	{
		OnPropertyChanged(nameof(IsProjectVisible));
		OnPropertyChanged(nameof(IsApiKeyVisible));
		OnPropertyChanged(nameof(IsOcrVisible));
		OnPropertyChanged(nameof(UrlColSpan));
		OnPropertyChanged(nameof(IsTypeVisible));
		OnPropertyChanged(nameof(IsDisplayNameVisible));
		OnPropertyChanged(nameof(ApiKeyLabel));
		OnPropertyChanged(nameof(UrlLabel));
	}

	/// <summary>
	/// Fetches extractors only when a URL, a project and a non-empty project list exist; otherwise
	/// the list is emptied. The finally block clears IsDiscovering on every exit, including the
	/// early returns and failures.
	/// </summary>
	private async void SyncExtractors()
	{
		if (IsDiscovering)
			return;

		try
		{
			if (!string.IsNullOrWhiteSpace(_url) && !string.IsNullOrWhiteSpace(_projectId))
			{
				if (Projects?.Count > 0)
				{
					// An id missing from the list gives a default pair, so ProjectName becomes
					// null.
					ProjectName = Projects.FirstOrDefault(x => x.Key == _projectId).Value;
					IsDiscovering = true;
					Extractors = Array.Empty<KeyValuePair<string, string>>();

					try
					{
						var extractors = await _duDiscoveryService.GetExtractorsAsync(new DUModel { Url = _url, ApiKey = _apiKey, ProjectId = _projectId }, CancellationToken.None);
						Extractors = extractors;

						// A current extractor that is still offered is kept. Otherwise the first
						// one is chosen, or null if none came back, and that assignment runs
						// SyncDisplayName to copy the extractor's name.
						if (extractors.Any(x => x.Key == ExtractorId))
							return;

						ExtractorId = extractors.Select(x => x.Key).FirstOrDefault();
						return;
					}
					catch (Exception ex)
					{
						ex.Trace(TraceEventType.Error);
						return;
					}
				}
			}

			Extractors = Array.Empty<KeyValuePair<string, string>>();
		}
		finally
		{
			IsDiscovering = false;
		}
	}

	#endregion
}
