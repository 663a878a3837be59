/*
 * Index attribute whose name, order, inclusion flag and filter can all be set and written as JSON.
 * ToString gives that JSON without TypeId.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UiPath.Scheduler.EntityFramework.IndexExtensions
{
    public sealed class ExtendedIndexAttribute : IndexAttribute
    {
        public ExtendedIndexAttribute() : base()
        {

        }

        public ExtendedIndexAttribute(string name) : base(name)
        {

        }

        public ExtendedIndexAttribute(string name, int order) : base(name, order)
        {

        }

        [JsonProperty]
        public string IndexName
        {
            get { return Name; }
            // The base attribute exposes Name only through a getter, so the setter writes the base
            // class's private field by reflection.
            set { typeof(IndexAttribute).GetField("_name", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(this, value); }
        }


        [JsonProperty]
        public bool IsIncluded { get; set; }


        [JsonProperty]
        public string Filter { get; set; }


        [JsonProperty]
        public override int Order {
            get { return base.Order; }
            // Negative values are dropped and the order is left as it was, so setting -1 changes
            // nothing.
            set
            {
                if (value >= 0)
                    base.Order = value;
            }
        }

        [JsonIgnore]
        public override object TypeId { get { return base.TypeId; } }

        public override string ToString()
        {
            // The object is serialized with nulls omitted and parsed into a JObject, so that
            // TypeId can be removed before serializing again.
            var j = JObject.Parse(
                JsonConvert.SerializeObject(this,
                    new JsonSerializerSettings
                    {
                        NullValueHandling = NullValueHandling.Ignore
                    }
                )
            );
            j.Remove(nameof(TypeId));
            return JsonConvert.SerializeObject(j);
        }
    }
}
