using System;
using System.Activities;

namespace UiPath.Shared.Activities.Model
{
    /// <summary>
    /// An argument that an extracted workflow takes from the scope it was extracted from: its name,
    /// direction and value type.
    /// </summary>
    public class InvokableArgument
    {
        public string Name { get; set; }

        public ArgumentDirection Direction { get; set; }

        public Type ArgumentInnerType { get; set; }
    }
}
