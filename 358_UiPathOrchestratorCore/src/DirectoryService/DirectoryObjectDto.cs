namespace UiPath.Orchestrator.Core.DirectoryService
{
    /// <summary>
    /// An object of a directory (user, group or machine) in a domain: Identifier is its security
    /// identifier, IdentityName its account name.
    /// </summary>
    public abstract class DirectoryObjectDto
    {
        public string Domain { get; set; }

        public string Identifier { get; set; }

        public string IdentityName { get; set; }
    }

    public class DirectoryUserDto : DirectoryObjectDto
    {
        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string Email { get; set; }
    }

    public class DirectoryGroupDto : DirectoryObjectDto
    {
        public string Name { get; set; }
    }

    public class DirectoryMachineDto : DirectoryObjectDto
    {
        public string Name { get; set; }
    }
}
