/*
 * Update request body whose only member is an optional resource type.
 */
namespace UiPath.ResourceBuilder.Models.Request;

 public class ResourceUpdateModel {
   
   public string? Type { get; set; }
 }
