/*
 * Holds a list of extended index attributes as a column annotation, named after the
 * IndexExtensions namespace. ToString writes the annotation as JSON with null members omitted.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace UiPath.Scheduler.EntityFramework.IndexExtensions
{
    public class ExtendedIndexAnnotation
    {
        public const string AnnotationName = nameof(IndexExtensions);

        /// <summary>
        /// Leaves Indexes null, and ToString then omits it.
        /// </summary>
        public ExtendedIndexAnnotation()
        {

        }

        public ExtendedIndexAnnotation(ExtendedIndexAttribute indexAttribute)
        {
            Indexes = new[] { indexAttribute };
        }

        public ExtendedIndexAnnotation(IEnumerable<ExtendedIndexAttribute> indexAttributes)
        {
            // ToList copies the sequence, so later changes to the caller's collection are not seen
            // here.
            Indexes = indexAttributes.ToList();
        }

        [JsonProperty]
        public IEnumerable<ExtendedIndexAttribute> Indexes { get; set; }

        public override string ToString() =>
            JsonConvert.SerializeObject(this,
                new JsonSerializerSettings
                {
                    NullValueHandling = NullValueHandling.Ignore
                }
            );
}
}
