/*
 * Gives a Delay activity created through this designer template factory a Duration of five
 * seconds.
 */
using System.Activities.Presentation;

namespace System.Activities.Statements
{
    public sealed class DelayFactory : IActivityTemplateFactory<Delay>
    {
        public Delay Create(Windows.DependencyObject target, Windows.IDataObject dataObject)
        {
            return new Delay
            {
                Duration = TimeSpan.FromSeconds(5),
            };
        }
    }
}
