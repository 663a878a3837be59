// Stand-in for the data service client models that part 072's data transfer objects carry.
namespace UiPath.DataService.Core.Models
{
    public class Entity { }

    public class ChoiceSet { }

    public class EntitiesContainer
    {
        public IReadOnlyList<Entity> Entities { get; set; }
        public IReadOnlyList<ChoiceSet> ChoiceSets { get; set; }
    }
}
