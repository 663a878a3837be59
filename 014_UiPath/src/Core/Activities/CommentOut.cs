/*
 * Holds activities that stay in the workflow but are not run. A CodeActivity cannot schedule
 * children and Execute is empty, so nothing in Body executes. The constructor sets Body to an
 * empty Sequence.
 */
using System.Activities;
using System.ComponentModel;
using System.Xaml;
using UiPath.Core;
using UiPath.Core.Activities;
using UiPath.Core.Activities.Properties;

namespace UiPath.Core.Activities
{
    public class CommentOut : CodeActivity 
    {
        /// <summary>
        /// Hidden from the property grid, so Body is only reached through the designer surface.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public Activity Body { get; set; }

        public CommentOut() : base()
        {
            this.Body = new System.Activities.Statements.Sequence() { DisplayName = "Ignored Activities" };
        }

        protected override void Execute(CodeActivityContext context)
        {
        }
    }
}
