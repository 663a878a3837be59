/*
 * Converts the deserialized V1 response contracts into the shared TMHApi model types, as extension
 * methods that TestManagerApiClient calls. The list and paginated mappers delegate to the
 * single-item mappers, so a null element in a list throws ArgumentNullException from ToProject or
 * ToTestcase. Every mapper rejects a null source with ArgumentNullException. The paginated mappers
 * copy only Page and Total from Paging, so page size and the next/previous flags are not carried
 * over.
 */
namespace UiPath.Studio.TMHApi.V1
{
    using UiPath.Studio.TMHApi.Models;

    using System;
    using System.Collections.Generic;
    using System.Linq;
    using UiPath.Studio.TMHApi.V1.DataContracts;

    [System.Obsolete("Will be removed in 21.4.")]
    internal static class Mappings
    {
        public static PaginatedProjects ToPaginatedProjects(this PaginatedResponse<ProjectResponse> source)
        {
            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }

            // A null Data list yields null Projects rather than an exception, but Paging must be
            // non-null because Page and Total are read from it directly.
            return new PaginatedProjects
            {
                Projects = source.Data?.ToProjects(),
                Page = source.Paging.Page,
                Total = source.Paging.Total,
            };
        }

        public static List<Project> ToProjects(this List<ProjectResponse> source)
        {
            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }

            // Keeps the server's order and returns a new list, one Project per response item.
            return source.Select(item => item.ToProject()).ToList();
        }

        public static Project ToProject(this ProjectResponse source)
        {
            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }

            return new Project()
            {
                Id = source.Id,
                Name = source.Name,
                Key = source.Key,
            };
        }

        public static User ToUser(this UserResponse source)
        {
            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }

            return new User
            {
                FirstName = source.FirstName,
                LastName = source.LastName,
            };
        }

        public static List<Testcase> ToTestcases(this List<TestcaseResponse> source)
        {
            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }

            return source.Select(item => item.ToTestcase()).ToList();
        }

        public static Testcase ToTestcase(this TestcaseResponse source)
        {
            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }

            // Objkey becomes Key, just as ProjectResponse's project_prefix becomes Project.Key.
            return new Testcase
            {
                Id = source.Id,
                Key = source.Objkey,
                Name = source.Name
            };
        }

        public static PaginatedTestcases ToPaginatedTestcases(this PaginatedResponse<TestcaseResponse> source)
        {
            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }

            // Unlike ToPaginatedProjects, Data is not null-checked here, so a missing list makes
            // ToTestcases throw ArgumentNullException.
            return new PaginatedTestcases
            {
                Testcases = source.Data.ToTestcases(),
                Total = source.Paging.Total,
                Page = source.Paging.Page,
            };
        }
    }
}
