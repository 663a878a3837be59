/*
 * Answers ML skill queries from an in-memory dictionary keyed by skill Id; the constructor seeds
 * it with one skill. Each query method returns an already-completed task wrapping ResponseData:
 * code 200 with data when the Id is known, or code 10601 with a not-found message otherwise.
 * Version lists are rebuilt on every call from the skill's CurrentVersion, so their Ids differ
 * between calls. The Uri, serializer-settings and Dispose members throw NotImplementedException,
 * so even a using block around an instance ends in an exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using UiPath.Orchestrator.AiFabric.Model;

namespace UiPath.Orchestrator.AiFabric.Mock
{
    public sealed class MockMLSkills : IMLSkills, IDisposable
    {
        public MockMLSkills()
        {
            // Must run before any query, because the version and lookup methods only find skills
            // added here.
            InitializeMLSkills();
        }

        public Uri BaseUri { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public JsonSerializerSettings SerializationSettings => throw new NotImplementedException();
        public JsonSerializerSettings DeserializationSettings => throw new NotImplementedException();

        /// <summary>
        /// Keys are the generated GUID Ids, not names, so finding a skill by name means scanning
        /// the values.
        /// </summary>
        private Dictionary<string, MLSkillDto> _mlSkills = new Dictionary<string, MLSkillDto>();

        public void Dispose()
        {
            throw new NotImplementedException();
        }

        public Task<ResponseData<MLSkillDto>> GetMLSkillByIdUsingGETAsync(string accountId, string mlSkillId, string tenantId, string userId, string organizationId = null, CancellationToken cancellationToken = default)
        {
            // Dictionary.ContainsKey throws ArgumentNullException when mlSkillId is null.
            return _mlSkills.ContainsKey(mlSkillId)
                ? Task.FromResult(new ResponseData<MLSkillDto>{ResponseCode = 200, ResponseMessage = "OK", Data = _mlSkills[mlSkillId]})
                : Task.FromResult(new ResponseData<MLSkillDto>{ResponseCode = 10601, ResponseMessage = $"MLSkill with id {mlSkillId} is not found"});
        }

        public Task<ResponseData<PageData<MLSkillDto>>> GetMLSkillsUsingGETAsync(string accountId, string tenantId, string userId, string fields = null, string name = null, string organizationId = null, int? pageNum = 1, int? pageSize = 10, string sortBy = "name", string sortOrder = "ASC", string status = null, CancellationToken cancellationToken = default)
        {
            // Copies the values so filtering never touches the dictionary. The fields, status,
            // sort and paging arguments are not used.
            var filteredSkills = new List<MLSkillDto>(_mlSkills.Values);

            if (!string.IsNullOrEmpty(name))
            {
                // Exact match, ignoring case, not a substring: "VIEW_SKILL" finds the seeded
                // "view_skill", but "view" finds nothing.
                filteredSkills = filteredSkills
                    .Where(s => s.Name.Equals(name, StringComparison.OrdinalIgnoreCase))
                    .ToList();
            }

            // PageNum and PageSize are always reported as 1 and 10 whatever the caller passed, and
            // the list is never cut to a page, so TotalCount equals the number of matches.
            return Task.FromResult(new ResponseData<PageData<MLSkillDto>>
            {
                ResponseCode = 200,
                ResponseMessage = "OK",
                Data = new PageData<MLSkillDto>
                {
                    PageNum = 1,
                    PageSize = 10,
                    TotalCount = filteredSkills.Count,
                    DataList = filteredSkills
                }
            });
        }

        public Task<ResponseData<PageData<MLSkillVersionDto>>> GetMLSkillVersionsUsingGETAsync(string accountId, string mlSkillId, string tenantId, string userId, string organizationId = null, int? pageNum = 1, int? pageSize = 10, string sortBy = "version", string sortOrder = "DESC", CancellationToken cancellationToken = default)
        {
            if (_mlSkills.ContainsKey(mlSkillId))
            {
                var versions = new List<MLSkillVersionDto>();
                // CurrentVersion must hold a value. Version i is dated Today plus (CurrentVersion
                // − i) days, so with CurrentVersion 3, version 1 gets Today+2 and version 3 gets
                // Today and is the only Current one.
                for (int i = 1; i <= _mlSkills[mlSkillId].CurrentVersion.Value; ++i)
                {
                    // Every Id field is a fresh GUID, and processors and status are fixed strings.
                    versions.Add(new MLSkillVersionDto
                    {
                        Current = _mlSkills[mlSkillId].CurrentVersion.Value == i,
                        DeployedOn = DateTime.Today.AddDays(_mlSkills[mlSkillId].CurrentVersion.Value - i),
                        Id = Guid.NewGuid().ToString(),
                        MlPackageName = _mlSkills[mlSkillId].MlPackageName,
                        MlPackageProcessor = "CPU",
                        MlPackageVersionId = Guid.NewGuid().ToString(),
                        ModelProcessor = "CPU",
                        ModelVersionId = Guid.NewGuid().ToString(),
                        Status = "DEPLOYED",
                        UploadedOn = DateTime.Today.AddDays(_mlSkills[mlSkillId].CurrentVersion.Value - i),
                        Version = i
                    });
                }

                // Only DataList is set, so the paging fields and TotalCount keep their defaults,
                // and the paging and sort arguments are not used.
                return Task.FromResult(new ResponseData<PageData<MLSkillVersionDto>>
                {
                    ResponseCode = 200,
                    ResponseMessage = "OK",
                    Data = new PageData<MLSkillVersionDto>
                    {
                        DataList = versions
                    }
                });
            }

            return Task.FromResult(new ResponseData<PageData<MLSkillVersionDto>>
                { ResponseCode = 10601, ResponseMessage = $"MLSkill with id {mlSkillId} is not found" });
        }

        private void InitializeMLSkills()
        {
            AddSkill("view_skill");
        }

        /// <summary>
        /// The key is a new GUID, so Add could never collide on it. The guard below removes
        /// duplicates by name instead, ignoring case.
        /// </summary>
        private void AddSkill(string skillName)
        {
            var existingSkills = new List<MLSkillDto>(_mlSkills.Values);
            if (existingSkills.Exists(s => s.Name.Equals(skillName, StringComparison.OrdinalIgnoreCase)))
                return;

            // CurrentVersion 1 makes the versions call return exactly one version, marked Current.
            var skill = new MLSkillDto
            {
                AccountId = string.Empty,
                CreatedBy = string.Empty,
                CreatedOn = DateTime.Now,
                CurrentVersion = 1,
                Description = string.Empty,
                Id = Guid.NewGuid().ToString(),
                MlPackageId = Guid.NewGuid().ToString(),
                ModifiedBy = string.Empty,
                ModifiedOn = DateTime.Now,
                Name = skillName,
                Processor = "CPU",
                Status = "AVAILABLE",
                BlockedGpu = 0,
                BlockedDeployments = 1
            };
            _mlSkills.Add(skill.Id, skill);
        }
    }
}
