// Stand-in for the data service client models that part 072's data transfer objects carry and
// that the designer reads from the service's entity list (`api/Entity/all`), and the entities
// compiler's logger contract.
namespace UiPath.DataService.Core.Models
{
    public class Entity
    {
        public Guid Id { get; set; }

        public string Name { get; set; }

        public string DisplayName { get; set; }

        public string Description { get; set; }

        public int RecordCount { get; set; }

        public List<EntityField> Fields { get; set; } = new List<EntityField>();
    }

    public class EntityField
    {
        public string Name { get; set; }

        public string DisplayName { get; set; }

        public string Description { get; set; }

        /// <summary>The column type that the service stores the field in.</summary>
        public FieldSqlType SqlType { get; set; }
    }

    public class FieldSqlType
    {
        /// <summary>The SQL type name, such as NVARCHAR, INT or UNIQUEIDENTIFIER.</summary>
        public string Name { get; set; }
    }

    public class ChoiceSet { }

    public class EntitiesContainer
    {
        public IReadOnlyList<Entity> Entities { get; set; }
        public IReadOnlyList<ChoiceSet> ChoiceSets { get; set; }
    }
}

namespace UiPath.DataService.Core.Services
{
    /// <summary>Where the entities' code compiler reports what it finds in the generated code.</summary>
    public interface IEntitiesCompilerLogger
    {
        void LogWarning(string message);

        void LogError(string message);
    }
}
