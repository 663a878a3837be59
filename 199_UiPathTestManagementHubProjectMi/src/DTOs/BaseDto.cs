/*
 * Gives every DTO a ToString that returns its compact, single-line JSON form.
 */
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Attributes;

namespace UiPath.TestManagementHub.ProjectMigration.Abstractions.DTOs;

[IntroducedIn("1.0.0")]
public abstract class BaseDto
{
    public override string ToString() => JsonConvert.SerializeObject(this, Formatting.None);
}
