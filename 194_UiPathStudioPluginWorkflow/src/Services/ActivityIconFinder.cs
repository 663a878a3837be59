/*
 * Resolves the toolbox icon for an activity type by trying several sources in priority order and
 * falling back to a default icon. GetIcons yields one candidate per source as an iterator, and
 * FindActivityIcon stops at the first non-null one, so later and more costly sources, such as
 * creating a designer, run only when earlier ones yield null. Resource dictionaries are built
 * through a memoized function keyed by assembly full name, and designer icons through one keyed by
 * designer type. Failures while loading dictionaries or designers are traced and turned into null,
 * so the search moves on to the next source.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Media;
using System.Activities.Presentation;
using UiPath.Studio.DataBaseServer.Shared.Extensions;
using UiPath.Studio.Plugin.Workflow.Presentation;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Utilities;
using UiPath.Studio.Shared;
using UiPath.Studio.Shared.UI.Extensions;
using UiPath.Shared;
using UiPath.Shared.TypeHelpers;
using UiPath.Studio.Contracts;


namespace UiPath.Studio.Plugin.Workflow.Services
{
    internal sealed class ActivityIconFinder : IActivityIconFinder
    {
        // Read resource uri from package and executing assembly
        public const string DefaultResource = "DefaultActivityIcon";
        private readonly IProjectProcessThemeService _projectProcessThemeService;
        private readonly Project.Services.IDefaultDesignerService _defaultDesignerService;
        private readonly IActivityViewModelService _activityViewModelService;

        /// <summary>
        /// Full name of the entry assembly, or of this assembly when there is none;
        /// GetResourceDictionary compares against it to pick the theme service's icon dictionary
        /// instead of a pack URI.
        /// </summary>
        private readonly string _executingAssemblyName;
        private readonly Func<string, ResourceDictionary> _resourceDictionaryCache;
        private readonly Func<Type, DrawingImage> _designerIconCache;

        /// <summary>
        /// Built on first access from the "DefaultActivityIcon" entry of the host assembly's
        /// dictionary, and used whenever no other source produces an icon.
        /// </summary>
        public Lazy<DrawingImage> LazyDefaultActivityIcon { get; }

        public ActivityIconFinder(
            IProjectProcessThemeService appDomainThemeService,
            Project.Services.IDefaultDesignerService defaultDesignerService,
            IActivityViewModelService activityViewModelService
            )
        {
            _projectProcessThemeService = appDomainThemeService;
            _defaultDesignerService = defaultDesignerService;
            _activityViewModelService = activityViewModelService;

            _executingAssemblyName = Assembly.GetEntryAssembly()?.FullName ?? Assembly.GetExecutingAssembly().GetName().FullName;
            _resourceDictionaryCache = Memoization.Memoize<string, ResourceDictionary>(GetResourceDictionary);
            _designerIconCache = Memoization.Memoize<Type, DrawingImage>(GetIconFromDesigner);
            LazyDefaultActivityIcon = new Lazy<DrawingImage>(() => _resourceDictionaryCache(_executingAssemblyName).TryGet(resource => GetIconFromResource(DefaultResource, resource)));
        }
        public DrawingImage FindActivityIcon(Type activityType)
        {
            Argument.IsNotNull(nameof(activityType), activityType);

            // FirstOrDefault pulls candidates one at a time, so as soon as one is non-null the
            // remaining sources in GetIcons are never evaluated.
            return GetIcons(activityType, _executingAssemblyName).FirstOrDefault(icon => icon != null) ?? LazyDefaultActivityIcon.Value;
        }

        private IEnumerable<DrawingImage> GetIcons(Type activityType, string executingAssemblyName)
        {
            // A type implementing IActivityTemplateFactory<T> is looked up as T, so a factory for
            // Foo gets Foo's view model icon and the "FooIcon" resource name.
            var factoryType = activityType.GetInterfaces().FirstOrDefault(x => x.IsGenericType && typeof(IActivityTemplateFactory<>) == x.GetGenericTypeDefinition());
            if (factoryType != null)
            {
                activityType = factoryType.GetGenericArguments()[0];
            }

            yield return _activityViewModelService.GetIcon(activityType);

            var iconResourceName = GetResourceIconNameForType(activityType);

            // For system activities the host assembly's dictionary is consulted before the
            // designer's and the activity's own assemblies.
            if (activityType.FullName.IsSystemActivity())
            {
                var executingAssemblyDictionary = _resourceDictionaryCache(executingAssemblyName);
                yield return executingAssemblyDictionary.TryGet(resource => GetIconFromResource(iconResourceName, resource));
            }

            // The designer's assembly dictionary is searched by resource name before a designer
            // instance is created to read its Icon property.
            var activityDesignerType = GetDesignerType(activityType);
            var activityDesignerDictionary = activityDesignerType.TryGet(type => _resourceDictionaryCache(type.Assembly.FullName));
            yield return activityDesignerDictionary.TryGet(resource => GetIconFromResource(iconResourceName, resource));
            yield return activityDesignerType.TryGet(type => _designerIconCache(type));

            // The activity's own assembly is the last source tried before the default icon.
            var activityTypeDictionary = _resourceDictionaryCache(activityType.Assembly.FullName);
            yield return activityTypeDictionary.TryGet(resource => GetIconFromResource(iconResourceName, resource));
        }

        private ResourceDictionary GetResourceDictionary(string assemblyName)
        {
            try
            {
                if (!UriParser.IsKnownScheme("pack"))
                {
                    _ = System.IO.Packaging.PackUriHelper.UriSchemePack;
                }

                _ = System.IO.Packaging.PackUriHelper.UriSchemePack;

                return assemblyName == _executingAssemblyName
                    ? TryGetThemedLocalIconDictionary(assemblyName)
                    : TryGetThemedActivitiesIconDictionary(assemblyName);
            }
            catch (Exception ex)
            {
                // Any failure is traced and turned into null, so icon lookup for that assembly
                // continues with the other sources.
                System.Diagnostics.Trace.TraceError(ex.ToString());
                return null;
            }

        }

        private ResourceDictionary TryGetThemedLocalIconDictionary(string assemblyName)
        {
            return new ResourceDictionary
            {
                Source = new Uri(_projectProcessThemeService.GetIconsUri()),
            };
        }

        private ResourceDictionary TryGetThemedActivitiesIconDictionary(string assemblyName)
        {
            try
            {
                // In a dark theme darkIcons.xaml is tried first; setting Source loads the
                // dictionary at once, so a missing or broken resource throws here, is traced as a
                // warning, and the regular icons.xaml is tried instead.
                if (_projectProcessThemeService.CurrentTheme.IsDarkTheme())
                {
                    return new ResourceDictionary
                    {
                        Source = new Uri($@"pack://application:,,,/{assemblyName};component/themes/darkIcons.xaml")
                    };
                }
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.TraceWarning(e.ToString());
            }

            try
            {
                return new ResourceDictionary
                {
                    Source = new Uri($@"pack://application:,,,/{assemblyName};component/themes/icons.xaml")
                };
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.TraceWarning(ex.ToString());
                return null;
            }
        }

        /// <summary>
        /// Builds the resource key from the type name: "ForEach`1" becomes "ForEach" then
        /// "ForEachIcon", and "SequenceWithBodyFactory" becomes "SequenceIcon".
        /// </summary>
        private static string GetResourceIconNameForType(Type t)
        {
            var name = t.Name;
            if (t.IsGenericType)
            {
                name = t.Name.Split('`')[0];
            }

            name = name.Replace("WithBodyFactory", string.Empty);
            name += "Icon";

            return name;
        }

        /// <summary>
        /// Creates the designer through its parameterless constructor and copies its icon drawing
        /// into a frozen DrawingImage; a type that is not an ActivityDesigner, has no icon, or
        /// throws gives null.
        /// </summary>
        private static DrawingImage GetIconFromDesigner(Type designerType)
        {
            try
            {
                DrawingImage designerIcon = null;
                var designer = Activator.CreateInstance(designerType) as ActivityDesigner;
                if (designer?.Icon?.Drawing != null)
                {
                    designerIcon = new DrawingImage(designer.Icon.Drawing);
                    designerIcon.Freeze();
                }

                return designerIcon;
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.TraceError(ex.ToString());
                return null;
            }
        }

        private static DrawingImage GetIconFromResource(string resourceName, ResourceDictionary resourceDictionary)
        {
            DrawingImage drawingImage = null;
            // The dictionary indexer gives null for a missing key, and an entry that is not a
            // DrawingBrush also gives null.
            var drawingBrush = resourceDictionary[resourceName] as DrawingBrush;
            if (drawingBrush != null && drawingBrush.Drawing != null)
            {
                drawingImage = new DrawingImage(drawingBrush.Drawing);

                if (drawingImage.CanFreeze)
                {
                    drawingImage.Freeze();
                }
            }

            return drawingImage;
        }

        private Type GetDesignerType(Type activityType)
        {
            // The assembly resolver only looks among assemblies already loaded in the AppDomain
            // with the exact full name, so a designer in an unloaded assembly resolves to null.
            var designerTypeName = _defaultDesignerService.GetOriginalDesigner(activityType)?.DesignerTypeName;
            return !string.IsNullOrEmpty(designerTypeName)
                ? Type.GetType(
                    designerTypeName, assembly => AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(x => x.FullName == assembly.FullName),
                    null
                    )
                : null;
        }
    }
}
