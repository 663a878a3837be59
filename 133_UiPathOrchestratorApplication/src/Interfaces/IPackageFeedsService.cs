/*
 * Declares a lookup of the package feeds a caller can access, given a root URL and client version.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.Orchestrator.Application.Dto.Package;

namespace UiPath.Orchestrator.Application.Interfaces
{
    public interface IPackageFeedsService
    {
        Task<IEnumerable<PackageFeedDto>> GetAccessibleFeedsAsync(string rootUrl, Version clientVersion);
    }
}
