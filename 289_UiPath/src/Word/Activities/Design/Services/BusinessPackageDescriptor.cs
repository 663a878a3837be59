/*
 * Describes the Word package through two overrides of BusinessPackageDescriptorBase. Each read of
 * either property builds new service objects, so no instance is shared between callers.
 */
using System.Collections.Generic;
using UiPath.Activities.Contracts;
using UiPath.Activities.Contracts.Services;

namespace UiPath.Word.Activities.Design.Services
{
    class BusinessPackageDescriptor: BusinessPackageDescriptorBase
    {
        public override PackageInfoService PackageInfoService => new WordPackageInfoService();

        public override IEnumerable<InjectedActionsService> InjectedActionsServices => new InjectedActionsService[]
        {
            new WordInjectedActionsService()
        };
    }
}
