using Newtonsoft.Json;

namespace UiPath.Hypervisor.Client.Models
{
    /// <summary>
    /// Class RobotUnitPricing
    /// </summary>
    public partial class RobotUnitPricing
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RobotUnitPricing" /> class.
        /// </summary>
        public RobotUnitPricing()
        {
            // With this constructor Unit stays at 0, because an int cannot be null and no value is
            // passed in.
            CustomInit();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RobotUnitPricing" /> class.
        /// </summary>
        /// <param name="unit">Unit.</param>
        /// <param name="size">Size.</param>
        /// <param name="costProfile">CostProfile.</param>
        /// <param name="description">Description.</param>
        /// <param name="sizeText">SizeText.</param>
        public RobotUnitPricing(int unit, SizeGroup? size = default(SizeGroup?), CostProfile? costProfile = default(CostProfile?), string description = default(string), string sizeText = default(string))
        {
            // Size and CostProfile are nullable, so leaving either out sends no enum value at all,
            // while Unit always carries a number.
            Size = size;
            CostProfile = costProfile;
            // Unit is the one required argument; a missing value cannot be told apart from a real
            // 0 once it is sent.
            Unit = unit;
            Description = description;
            SizeText = sizeText;
            CustomInit();
        }
    
        /// <summary>
        /// Gets or Sets Size
        /// </summary>
        [JsonProperty(PropertyName = "Size")]
        public SizeGroup? Size { get; set; }
        /// <summary>
        /// Gets or Sets CostProfile
        /// </summary>
        [JsonProperty(PropertyName = "CostProfile")]
        public CostProfile? CostProfile { get; set; }
        /// <summary>
        /// Gets or Sets Unit
        /// </summary>
        [JsonProperty(PropertyName = "Unit")]
        public int Unit { get; set; }
        /// <summary>
        /// Gets or Sets Description
        /// </summary>
        [JsonProperty(PropertyName = "Description")]
        public string Description { get; set; }
        /// <summary>
        /// Gets or Sets SizeText
        /// </summary>
        [JsonProperty(PropertyName = "SizeText")]
        public string SizeText { get; set; }
        /// <summary>
        /// Executes custom initialization.
        /// </summary>
        partial void CustomInit();
    }
}
