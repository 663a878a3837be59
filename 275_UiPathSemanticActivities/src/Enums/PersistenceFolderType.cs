/*
 * Names the folders where data is persisted. Each member is bound by PersistenceFolder to a
 * relative folder name and to the base it sits under: Debug for detections, classifier data,
 * screenshots and predictions; Cache for mappings, execution and config; Root for errors, settings
 * and auth.
 */
using UiPath.Semantic.Activities.Attributes;

namespace UiPath.Semantic.Activities.Enums;

internal enum PersistenceFolderType
{
    [PersistenceFolder(".detections", PersistenceBaseFolder.Debug)]
    Detection,
    [PersistenceFolder(".classifier", PersistenceBaseFolder.Debug)]
    Classifier,
    [PersistenceFolder(".screenshots", PersistenceBaseFolder.Debug)]
    Screenshot,
    [PersistenceFolder(".predictions", PersistenceBaseFolder.Debug)]
    PredictedSchemaMatching,
    [PersistenceFolder(".matching", PersistenceBaseFolder.Cache)]
    UserMappings,
    [PersistenceFolder(".execution", PersistenceBaseFolder.Cache)]
    Execution,
    [PersistenceFolder(".config", PersistenceBaseFolder.Cache)]
    ConfigData,
    /// <summary>
    /// The name nests .extractdata inside .config, joined by a Windows backslash separator.
    /// </summary>
    [PersistenceFolder(@".config\.extractdata", PersistenceBaseFolder.Cache)]
    ExtractDataConfig,
    [PersistenceFolder(".errors", PersistenceBaseFolder.Root)]
    Errors,
    [PersistenceFolder(".settings", PersistenceBaseFolder.Root)]
    UserSettings,
    [PersistenceFolder(".auth", PersistenceBaseFolder.Root)]
    Auth,
    [PersistenceFolder(".googleAuth", PersistenceBaseFolder.Root)]
    GoogleAuthentication,
    /// <summary>
    /// ValueMatching carries no PersistenceFolder attribute, so no folder name or base is declared
    /// for it.
    /// </summary>
    ValueMatching
}
