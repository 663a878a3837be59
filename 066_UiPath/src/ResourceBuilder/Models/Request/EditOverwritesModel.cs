/*
 * Request body carrying the resource overwrites to apply, a list that must be set when the object
 * is created.
 */
using System.Collections.Generic;
using UiPath.ResourceBuilder.Handlers.Overwrites;

namespace UiPath.ResourceBuilder.Models.Request;

public class EditOverwritesModel
{
   public required IList<ResourceOverwriteModel> Resources { get; set; }
}
