/*
 * Feature key strings built with nameof, so each value equals its constant's name, such as
 * "DragAndDropHandler". Renaming a constant changes its value too.
 */
namespace System.Activities.ViewModels;

public static class FeatureKeys
{
    public const string InitialVersion = nameof(InitialVersion);
    public const string EntitiesBundleFactoryV1 = nameof(EntitiesBundleFactoryV1);
    public const string EntitiesBundleFactoryV2 = nameof(EntitiesBundleFactoryV2);
    public const string EntitiesBundleFactoryV3 = nameof(EntitiesBundleFactoryV3);
    public const string EntitiesBundleFactoryV4 = nameof(EntitiesBundleFactoryV4);

    public const string ViewModelExportedServices = nameof(ViewModelExportedServices);

    public const string LinkCallbackCancellationToken = nameof(LinkCallbackCancellationToken);
    public const string DragAndDropHandler = nameof(DragAndDropHandler);
}
