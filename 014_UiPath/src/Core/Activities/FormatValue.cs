/*
 * Re-wraps a GenericValue under a new format provider. With a DateTimeFormatProvider the value is
 * converted to DateTime, and otherwise to decimal. The result is given Format and written back
 * through the InOut argument. Format defaults to GeneralNumberFormatProvider.
 */
using System;
using System.Activities;
using System.ComponentModel;
using System.Linq.Expressions;
using Microsoft.VisualBasic.Activities;

namespace UiPath.Core.Activities
{
    public class FormatValue : CodeActivity
    {
        [Category("To")]
        [RequiredArgument]
        public InOutArgument<GenericValue> Value { get; set; }

        [Category("Input")]
        public IFormatProvider Format { get; set; }

        public FormatValue():base()
        {
            this.Format = new GeneralNumberFormatProvider();
        }

        protected override void Execute(CodeActivityContext context)
        {
            Value.Get(context).FormatProvider = this.Format;
            GenericValue val = null;
            // The provider type chooses the conversion. Every provider other than
            // DateTimeFormatProvider goes through decimal.
            if (Format is DateTimeFormatProvider) {
				val = (GenericValue)(DateTime)Value.Get(context);
			} else {
				val = (GenericValue)(decimal)Value.Get(context);
			}
			val.FormatProvider = this.Format;
			Value.Set(context, val);
		}
    }
}
