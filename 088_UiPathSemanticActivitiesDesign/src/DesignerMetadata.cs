/*
 * Registers designer metadata for the semantic activities. Initialize installs a static contract
 * factory on DesignerMetadataCore that pairs the host api object with a requested string. Register
 * then builds an attribute table from ActivityRegistry for the current Studio profile and adds it
 * to MetadataStore.
 */
using System;
using System.Activities.Presentation.Metadata;
using System.Collections.Generic;
using System.Reflection;

using UiPath.Semantic.Activities.Design.Configuration;
using UiPath.UIAutomationNext.Activities.Design;
using UiPath.UIAutomationNext.Activities.Design.Extensions;
using UiPath.UIAutomationNext.Activities.Design.Models;

namespace UiPath.Semantic.Activities.Design
{
  public class DesignerMetadata : DesignerMetadataCore, IRegisterMetadata
{
    public void Initialize(object api)
    {
      // A null api leaves any previously installed ContractRetriever unchanged.
      if (api == null)
      {
        return;
      }
    // The lambda captures api, so each contract it creates uses the api from the latest non-null
    // Initialize call.
    UiPath.UIAutomationNext.Activities.Design.DesignerMetadataCore.ContractRetriever = (Func<string, UiPath.Shared.Contracts.DesignerContract>) (fn => new UiPath.Shared.Contracts.DesignerContract(api, fn));
    }

    public void Register()
    {
      AttributeTableBuilder builder = new AttributeTableBuilder();
      builder.Register(ActivityRegistry.GetActivities(UiPath.UIAutomationNext.Activities.Design.DesignerMetadataCore.IsStudioX ? StudioProfile.StudioX : StudioProfile.Studio, UseStudioXCategories, UiPath.UIAutomationNext.Activities.Design.DesignerMetadataCore.IsPortableProject));
      MetadataStore.AddAttributeTable(builder.CreateTable());
    }

    protected override IEnumerable<Assembly> GetAssemblies()
    {
      // Yields the activities' assembly first, then this design assembly.
      yield return typeof(ExtractUnstructuredData).Assembly;
      yield return GetType().Assembly;
    }
}
}
