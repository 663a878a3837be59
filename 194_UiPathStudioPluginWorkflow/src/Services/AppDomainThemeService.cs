using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using UiPath.Studio;
using UiPath.Studio.App.Activity;
using UiPath.Studio.App.Desktop.Resources;
using UiPath.Studio.App.Desktop.Themes;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Profile;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Themes;
using UiPath.Studio.Shared;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.Services
{
    /// <summary>
    /// Applies a theme whenever CurrentTheme changes; assigning the same theme does nothing.
    /// </summary>
    internal class AppDomainThemeService : IAppDomainThemeService, IProjectProcessThemeService
    {
        private readonly IProfile _profile;

        public AppDomainThemeService(IProfile profile)
        {
            _profile = profile;
        }

        public Theme CurrentTheme
        {
            get { return _currentTheme; }
            set
            {
                if (value != _currentTheme)
                {
                    _currentTheme = value;
                    ApplyTheme();
                }
            }
        }

        private Theme _currentTheme;

        private bool _loadedGlobalResources;

        public string GetIconsUri()
        {
            // Throws NullReferenceException if called before CurrentTheme has been set.
            if (_currentTheme.IsDarkTheme())
            {
                return IconPaths.DarkIconsUri;
            }

            return IconPaths.LightIconsUri;
        }

        private void ApplyTheme()
        {
            CrossAppDomainUtils.SetTheme(_currentTheme.ThemeKey);

            // Global dictionaries and the workflow template are merged only on the first apply;
            // later theme changes update only the syntax-editor styling.
            if (!_loadedGlobalResources)
            {
                LoadGlobalResources();
                LoadDefaultWorkflowTemplate();
            }

            var isDarkTheme = _currentTheme.IsDarkTheme();
            SyntaxEditorHelper.UpdateHighlightingStyleRegistryForThemeChange(isDarkTheme);
            SyntaxEditorHelper.UpdateImageSetForThemeChange(isDarkTheme);
            // Update properties registration after the highlighting style registry and image sets have been updated
            SyntaxEditorHelper.RegisterMissingProperties();
        }

        private void LoadGlobalResources()
        {
            var uris = new List<Uri> { new Uri(GetIconsUri()) };

            if (_currentTheme.IsDarkTheme())
            {
                uris.Add(new Uri(ResourcePaths.DarkThemeResourcesUri));
                CrossAppDomainUtils.AddDarkThemeWindowLoadedEvent();
            }
            else
            {
                uris.Add(new Uri(ResourcePaths.LightThemeResourcesUri));
                CrossAppDomainUtils.AddLightThemeWindowLoadedEvent();
            }

            uris.Add(new Uri(WorkflowResourcePaths.ExpressionEditorResourcesUri));
            uris.Add(new Uri(ResourcePaths.GenericResourcesUri));

            // Check if we are using the UiPath Business package from the expresion api.
            // For now the package is loaded also by unit test project but unused in this check,
            // that's why we are using this property instead of increasing the compiling project complexity limitations.
            if (_profile.GetFlag("UseDesignerBusinessCustomizations"))
            {
                uris.Add(new Uri(WorkflowResourcePaths.BusinessResourcesUri));
            }

            // A dictionary that isn't in the assemblies is left out.
            foreach (var uri in uris)
            {
                ThemeResources.TryMerge(Application.Current.Resources, uri.OriginalString);
            }

            // Resources.Add throws on a duplicate key, so this line must run only once; the
            // _loadedGlobalResources flag ensures that.
            Application.Current.Resources.Add("IconPrimary", new SolidColorBrush((Color)ColorConverter.ConvertFromString(CurrentTheme.IconColor)));

            _loadedGlobalResources = true;
        }

        private void LoadDefaultWorkflowTemplate()
        {
            try
            {
                var profileKey = _profile.ProfileKey;
                // The StudioPro profile shares the Development designer template.
                if (profileKey == "StudioPro")
                {
                    profileKey = "Development";
                }
                var defaultTempplateUri = new Uri(string.Format(WorkflowResourcePaths.WorkflowElementDesignerUriFormat, profileKey));
                if (ThemeResources.TryMerge(Application.Current.Resources, defaultTempplateUri.OriginalString))
                {
                    return;
                }
            }
            catch (Exception e)
            {
                e.Trace();
            }

            // A missing or invalid template for this profile falls back to the default
            // designer template (left out too when it isn't there).
            var defaultTemplate = new Uri(WorkflowResourcePaths.DefaultWorkflowElementDesignerUriFormat);
            ThemeResources.TryMerge(Application.Current.Resources, defaultTemplate.OriginalString);
        }
    }
}
