/*
 * A package DTO whose ProjectType is preset to Library on construction.
 */
using UiPath.Orchestrator.Packages.Metadata;

namespace UiPath.Orchestrator.Application.Dto.Package
{
    public class LibraryDto : PackageDto
    {
        public LibraryDto() 
        {
            ProjectType = ProjectType.Library;
        }
    }
}
