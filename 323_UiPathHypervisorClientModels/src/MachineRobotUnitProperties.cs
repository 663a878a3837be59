namespace UiPath.Hypervisor.Client.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;

    /// <summary>
    /// Type that holds the robot unit properties of a machine
    /// </summary>
    public partial class MachineRobotUnitProperties
    {
        /// <summary>
        /// Initializes a new instance of the MachineRobotUnitProperties class.
        /// </summary>
        public MachineRobotUnitProperties()
        {
            CustomInit();
        }

        /// <summary>
        /// Initializes a new instance of the MachineRobotUnitProperties class.
        /// </summary>
        /// <param name="multiplier">MachineRobotUnitProperties</param>
        /// <param name="existingMachine">MachineRobotUnitProperties</param>
        public MachineRobotUnitProperties(int existingMachine, int? multiplier = default(int?))
        {
            // ExistingMachine is required while Multiplier may be null.
            Multiplier = multiplier;
            ExistingMachine = existingMachine;
            CustomInit();
        }

        /// <summary>
        /// An initialization method that performs custom operations like setting
        /// defaults
        /// </summary>
        partial void CustomInit();

        /// <summary>
        /// Null multiplier means the service sent none; it is not treated as zero or one here.
        /// </summary>
        [JsonProperty(PropertyName = "Multiplier")]
        public int? Multiplier { get; set; }

        /// <summary>
        /// Non-nullable int, so an absent value reads as zero.
        /// </summary>
        [JsonProperty(PropertyName = "ExistingMachine")]
        public int ExistingMachine { get; set; }

    }
}
