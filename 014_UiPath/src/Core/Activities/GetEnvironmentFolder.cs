/*
 * Resolves the chosen special folder to a path with Environment.GetFolderPath and writes it to
 * FolderPath. SpecialFolder is a plain property fixed at design time, not an argument evaluated on
 * each run.
 */
using System;
using System.Activities;
using System.ComponentModel;

namespace UiPath.Core.Activities
{
    /// <summary>
    /// Retrieves the path to the selected system special folder
    /// </summary>
    public class GetEnvironmentFolder : CodeActivity
    {
        [Category("Input")]
        [RequiredArgument]
        public Environment.SpecialFolder SpecialFolder { get; set; }

        [Category("Output")]
        public OutArgument<string> FolderPath { get; set; }

        #region Protected Methods
        protected override void Execute(CodeActivityContext context)
        {
            FolderPath.Set(context, Environment.GetFolderPath(SpecialFolder));
        }
        #endregion
    }
}
