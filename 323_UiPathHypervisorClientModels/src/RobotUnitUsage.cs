using Newtonsoft.Json;

namespace UiPath.Hypervisor.Client.Models
{
    /// <summary>
    /// Class RobotUnitUsage
    /// </summary>
    public partial class RobotUnitUsage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RobotUnitUsage" /> class.
        /// </summary>
        public RobotUnitUsage()
        {
            // With this constructor Used and Reusable stay at 0 and Available stays null.
            CustomInit();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RobotUnitUsage" /> class.
        /// </summary>
        /// <param name="used">Used.</param>
        /// <param name="reusable">Reusable.</param>
        /// <param name="available">Available.</param>
        public RobotUnitUsage(int used, int reusable, int? available = default(int?))
        {
            // Used and Reusable are plain ints and always carry a number; only Available can be
            // missing, as null.
            Used = used;
            Reusable = reusable;
            // A null Available means the value was not given, which is different from 0.
            Available = available;
            CustomInit();
        }
    
        /// <summary>
        /// Gets or Sets Used
        /// </summary>
        [JsonProperty(PropertyName = "Used")]
        public int Used { get; set; }
        /// <summary>
        /// Gets or Sets Reusable
        /// </summary>
        [JsonProperty(PropertyName = "Reusable")]
        public int Reusable { get; set; }
        /// <summary>
        /// Gets or Sets Available
        /// </summary>
        [JsonProperty(PropertyName = "Available")]
        public int? Available { get; set; }
        /// <summary>
        /// Executes custom initialization.
        /// </summary>
        partial void CustomInit();
    }
}
