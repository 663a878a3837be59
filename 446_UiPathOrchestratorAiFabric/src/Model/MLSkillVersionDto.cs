/*
 * One deployed version of an ML skill: which package and model versions it runs, the processor of
 * the deployment, package and model, when it was uploaded and deployed, and whether it is the
 * current one.
 */
using System;

namespace UiPath.Orchestrator.AiFabric.Model
{
    public class MLSkillVersionDto
    {
        public bool? Current { get; set; }
        public DateTime? DeployedOn { get; set; }
        public string DeploymentProcessor { get; set; }
        public string Id { get; set; }
        public string MlPackageName { get; set; }
        public string MlPackageProcessor { get; set; }
        public string MlPackageVersionId { get; set; }
        public string ModelProcessor { get; set; }
        public string ModelVersionId { get; set; }
        public string Status { get; set; }
        public DateTime? UploadedOn { get; set; }
        public int? Version { get; set; }
    }
}
