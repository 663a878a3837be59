/*
 * Holds the view state for one content entry of an object: display and language labels, themed
 * background brushes, a lazily loaded icon and an edit command. Editing creates a backup through a
 * per-entry backup service, then opens the external content editor. Save discards that backup and
 * Cancel restores it. The constructor sets only Name, Description and the command; Initialize must
 * run before the labels and brushes are read.
 */
using System.Threading.Tasks;
using System.Windows.Media;
using ActiproSoftware.Windows.Media;
using ActiproSoftware.Windows.Themes;
using UiPath.Project;
using UiPath.Shared.Threading;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.App.Desktop.Themes;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop.Wrappers;
using UiPath.Studio.ObjectBrowser.Models;
using UiPath.Studio.ObjectBrowser.Services;
using UiPath.Studio.ObjectBrowser.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared;
using WorkflowStrings = UiPath.Studio.Plugin.Workflow.Shared.LocalizationResources.strings;

namespace UiPath.Studio.ObjectBrowser.ViewModels
{
    public class ObjectContentModel
    {
        /// <summary>
        /// Lazy means the reference button background is read once, on first use, and shared by
        /// every instance. A theme switch after that keeps the first value.
        /// </summary>
        private static readonly System.Lazy<UIColor> BackgroundColorReference = new System.Lazy<UIColor>(GetBackgroundColorReference);

        private readonly IObjectBrowserShellService _browserService;
        private readonly System.Func<nint> _getWindowHandle;
        private readonly IThemeService _themeService;
        private readonly IApplication _application;
        private readonly IObjectBrowserEditBackupService _editBackupService;
        private readonly System.Action _afterEditHandler;
        private readonly ObjectModel _model;
        private readonly ContentModel _contentModel;
        private readonly LibrarySourceModel _source;
        private DrawingImage _icon;

        /// <summary>
        /// Lets callers pass the per-entry arguments. The builder of the factory supplies the
        /// remaining constructor parameters.
        /// </summary>
        public delegate ObjectContentModel Factory(LibrarySourceModel source, ObjectModel model, ContentModel contentModel,
            System.Func<nint> getWindowHandle, System.Action initializeImages = null);
        
        public ObjectContentModel(LibrarySourceModel source, ObjectModel model, ContentModel contentModel,
            IObjectBrowserShellService browserService, ObjectBrowserEditBackupService.Factory  editBackupService,
            ICommandFactory commandFactory, System.Func<nint> getWindowHandle, IThemeService themeService,
            IApplication application, System.Action initializeImages = null)
        {
            _browserService = browserService;
            _getWindowHandle = getWindowHandle;
            _themeService = themeService;
            _application = application;
            // One backup service per source and model pair, so backup and restore are scoped to
            // this object.
            _editBackupService = editBackupService(source, model);
            // Called after the editor returns, so the owner can reload images that the edit may
            // have changed.
            _afterEditHandler = initializeImages;
            _model = model;
            _contentModel = contentModel;
            _source = source;

            Name = contentModel.Name;
            Description = contentModel.Description;
            
            EditCommand = commandFactory.CreateCommand(OnEdit);
        }
        
        public string DisplayName { get; private set; }
        public string EditLabel { get; private set; }
        public string LanguageLabel { get; private set; }
        public SolidColorBrush BackgroundColor { get; private set; }
        public SolidColorBrush BackgroundHoverColor { get; private set; }
        public SolidColorBrush BackgroundPressedColor { get; private set; }
        /// <summary>
        /// Fetched on first read and cached. If TryGetIcon yields null, ??= tries the fetch again
        /// on the next read.
        /// </summary>
        public DrawingImage Icon => _icon ??= TryGetIcon();
        public ICommandBase EditCommand { get; }
        public string Name { get; }
        public string Description { get; }
        
        public void Initialize()
        {
            DisplayName = _contentModel.DisplayName;
            // Depends on DisplayName, which is assigned just above.
            EditLabel = string.Format(LocalizationResources.Resources.EditObject, DisplayName);
            LanguageLabel = GetLanguageLabel(_contentModel.Language);
            InitializeColors();
        }

        /// <summary>
        /// The editor has already applied its changes, so saving only drops the backup.
        /// </summary>
        public Task Save()
        {
            _editBackupService.DiscardBackup();
            return Task.CompletedTask;
        }
        
        public async Task Cancel()
        {
            await _editBackupService.RestoreBackup();
        }
        
        /// <summary>
        /// Runs the edit on the thread pool without awaiting it, so the command returns before the
        /// editor closes.
        /// </summary>
        private void OnEdit()
        {
            Task.Run(OnEditAsync).DoNotAwait();
        }

        private async Task OnEditAsync()
        {
            // The backup is taken before the editor opens, so Cancel has a state to restore.
            await _editBackupService.CreateBackupIfNecessary();
            
            // The window handle is read at edit time, not captured at construction.
            await _browserService.ShowContentEditor(_source.Id, _model.Reference, Name, _getWindowHandle());
            _afterEditHandler?.Invoke();
        }
        
        private DrawingImage TryGetIcon()
        {
            return Utils.TryGetIcon(_browserService.GetContentIcon(Name));
        }

        /// <summary>
        /// Without a parsed color, hover and pressed brushes come from the standard button
        /// resources. Otherwise they are derived from the base color: darkened by 0.1 and 0.2 on a
        /// light theme, lightened by the same steps on other themes.
        /// </summary>
        private void InitializeColors()
        {
            BackgroundColor = GetSolidColorBrush();
            // Reference comparison works because GetSolidColorBrush returns the shared
            // Brushes.Transparent instance when no color is set.
            if (BackgroundColor == Brushes.Transparent)
            {
                // The as cast leaves the brush null if the resource is missing or is not a
                // SolidColorBrush.
                BackgroundHoverColor = _application.TryFindResource(AssetResourceKeys.ButtonBackgroundHoverBrushKey) as SolidColorBrush;
                BackgroundPressedColor = _application.TryFindResource(AssetResourceKeys.ButtonBackgroundPressedBrushKey) as SolidColorBrush;
            }
            else
            {
                if (_themeService.CurrentTheme.ThemeType == ThemeTypes.Light)
                {
                    BackgroundHoverColor = new SolidColorBrush(BackgroundColor.Color.Darken(0.1));
                    BackgroundPressedColor = new SolidColorBrush(BackgroundColor.Color.Darken(0.2));
                }
                else
                {
                    BackgroundHoverColor = new SolidColorBrush(BackgroundColor.Color.Lighten(0.1));
                    BackgroundPressedColor = new SolidColorBrush(BackgroundColor.Color.Lighten(0.2));
                }
            }
        }
        
        private SolidColorBrush GetSolidColorBrush()
        {
            var colorString = _contentModel.Color;

            Color color;
            // A null or empty string falls back to transparent. A non-empty string that
            // ColorConverter cannot parse throws instead of falling back.
            if (!string.IsNullOrEmpty(colorString) &&
                ColorConverter.ConvertFromString(colorString) is Color parsedColor)
            {
                color = parsedColor;
            }
            else
            {
                return Brushes.Transparent;
            }

            // Light themes use the parsed color unchanged. Other themes adapt its hue, lightness
            // and saturation against the reference background, passing a flag when the theme is
            // DarkLegacy.
            if (_themeService.CurrentTheme.ThemeType == ThemeTypes.Light)
                return new SolidColorBrush(color);

            var background = BackgroundColorReference.Value;
            var uiColor = UIColor.FromColor(color);
            uiColor.AdaptToBackground(background.HlsHue, background.HlsLightness, background.HlsSaturation,_themeService.CurrentTheme.ThemeType == ThemeTypes.DarkLegacy);
            return new SolidColorBrush(uiColor.ToColor());
        }
        
        private static UIColor GetBackgroundColorReference()
        {
            // If the resource is missing or is not a solid brush, transparent is used as the
            // reference.
            return UIColor.FromColor(System.Windows.Application.Current.TryFindResource(AssetResourceKeys.ButtonBackgroundNormalBrushKey) is SolidColorBrush brush ? brush.Color : Colors.Transparent);
        }

        /// <summary>
        /// Returns null when no language is set. VB and C# map to localized labels, and any other
        /// value falls back to its enum name.
        /// </summary>
        private string GetLanguageLabel(ExpressionLanguage? language)
        {
            if (!language.HasValue)
                return null;

            return language switch
            {
                ExpressionLanguage.VisualBasic => WorkflowStrings.VB_ExpressionLanguage_Text,
                ExpressionLanguage.CSharp => WorkflowStrings.CSharp_ExpressionLanguage_Text,
                _ => language.ToString()
            };
        }
    }
}
