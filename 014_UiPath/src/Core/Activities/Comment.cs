/*
 * Carries note text inside a workflow. Execute is empty, so running this activity changes nothing.
 * The constructor fills Text with placeholder text.
 */
using System.Linq.Expressions;
using System.Security;
using System.Security.Cryptography;
using System.Activities;
using UiPath.Core;


namespace UiPath.Core.Activities
{
    public class Comment : CodeActivity 
    {
        public string Text { get; set; }

        public Comment() : base()
        {
            this.Text = "// Write your comments in the Text property";
        }

        protected override void Execute(CodeActivityContext context)
        {
            
        }
    }
}
