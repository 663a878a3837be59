/*
 * Plain data holder that pairs a Guid and a package identifier string with a sequence of JSON
 * objects for the input argument variations.
 */
using System;
using System.Collections.Generic;
using Abp.Domain.Entities;
using Abp.Domain.Entities.Auditing;
using Newtonsoft.Json.Linq;

namespace UiPath.Orchestrator.TestAutomation.EntityFramework.Model;

public class TestCaseInfo
{
    public Guid UniqueId { get; set; }

    public string PackageIdentifier { get; set; }

    public IEnumerable<JObject> InputArgumentsVariations { get; set; }
}
