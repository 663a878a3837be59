/*
 * Toolbox template factory: Create returns a ForEach<T> whose body is already set up, with an
 * iteration variable named item and an empty Sequence titled Body.
 */
using System.Activities;
using System.Windows;
using System.Activities.Statements;
using System.Activities.Presentation;

namespace UiPath.Core.Activities.Design
{
    /// <summary>
    /// Template factory that creates a ForEach activity with a Sequence body
    /// </summary>
    public sealed class ForEachWithBodyFactory<T> : IActivityTemplateFactory
    {
        public Activity Create(DependencyObject target)
        {
            // The target is ignored; each call builds a new activity tree, so two drops never
            // share instances.
            return new ForEach<T>
            {
                Body = new ActivityAction<T>
                {
                    Argument = new DelegateInArgument<T>("item"),
                    Handler = new Sequence
                    {
                        DisplayName = "Body",
                    }
                }
            };
        }
    }
}
