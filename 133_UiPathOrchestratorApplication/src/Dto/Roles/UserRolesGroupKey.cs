/*
 * Plain settable data for a user: id, user name, full name, user type, authentication source, and
 * the two flags named attended and unattended.
 */
using UiPath.Orchestrator.DataContracts;

namespace UiPath.Orchestrator.Application.Dto.Roles;

public class UserRolesGroupKey
{
    public long Id { get; set; }

    public string UserName { get; set; }

    public string FullName { get; set; }

    public bool MayHaveAttended { get; set; }

    public bool MayHaveUnattended { get; set; }

    public UserType Type { get; set; }

    public string AuthenticationSource { get; set; }
}
