/*
 * Request body naming a robot by key and the asset value to set for it; both members carry
 * Required for model validation.
 */
namespace UiPath.Orchestrator.Web.Api.OData.Models
{
    using System.ComponentModel.DataAnnotations;
    using UiPath.Orchestrator.Core.Model;

    [IgnoreCase]
    public class AsstetsSetRobotAssetsByKeyRequest
    {
        [Required]
        public string robotKey { get; set; }

        [Required]
        public UiPath.Orchestrator.Application.Dto.Assets.RobotAssetDto robotAsset { get; set; }
    }
}
