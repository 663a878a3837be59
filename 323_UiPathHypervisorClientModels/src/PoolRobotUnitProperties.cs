namespace UiPath.Hypervisor.Client.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;

    /// <summary>
    /// Type that holds the robot unit properties of a machine pool
    /// </summary>
    public partial class PoolRobotUnitProperties
    {
        /// <summary>
        /// Initializes a new instance of the PoolRobotUnitProperties class.
        /// </summary>
        public PoolRobotUnitProperties()
        {
            CustomInit();
        }

        /// <summary>
        /// Initializes a new instance of the PoolRobotUnitProperties class.
        /// </summary>
        /// <param name="multiplier">PoolRobotUnitProperties</param>
        /// <param name="existingMachines">PoolRobotUnitProperties</param>
        /// <param name="newMachine">PoolRobotUnitProperties</param>
        public PoolRobotUnitProperties(int existingMachines, int newMachine, int? multiplier = default(int?))
        {
            // ExistingMachines and NewMachine are required; only Multiplier may be null.
            Multiplier = multiplier;
            ExistingMachines = existingMachines;
            NewMachine = newMachine;
            CustomInit();
        }

        /// <summary>
        /// An initialization method that performs custom operations like setting
        /// defaults
        /// </summary>
        partial void CustomInit();

        /// <summary>
        /// Null means the service sent no multiplier.
        /// </summary>
        [JsonProperty(PropertyName = "Multiplier")]
        public int? Multiplier { get; set; }

        /// <summary>
        /// Plural here, unlike ExistingMachine on MachineRobotUnitProperties; the JSON names differ
        /// accordingly.
        /// </summary>
        [JsonProperty(PropertyName = "ExistingMachines")]
        public int ExistingMachines { get; set; }

        /// <summary>
        /// Non-nullable int, so a missing value reads as zero.
        /// </summary>
        [JsonProperty(PropertyName = "NewMachine")]
        public int NewMachine { get; set; }

    }
}
