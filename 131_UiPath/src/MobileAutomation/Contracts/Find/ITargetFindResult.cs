/*
 * Find-result contract exposing a chosen target and a list of matching targets.
 */
using System.Collections.Generic;

using UiPath.MobileAutomation.Models;

namespace UiPath.MobileAutomation.Contracts.Find
{
    public interface ITargetFindResult
    {
        ITargetResult Target { get; }

        IList<ITargetResult> AllMatches { get; }
    }
}
