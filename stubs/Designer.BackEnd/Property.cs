// Stand-in for the designer back end's property grid entry.
namespace Designer.BackEnd
{
    public class Property
    {
        public string Name { get; set; }
        public string DisplayName { get; set; }
    }
}
