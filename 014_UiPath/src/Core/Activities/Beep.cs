using System.Activities;

namespace UiPath.Core.Activities
{
    /// <summary>
    /// Plays the Standard Windows beep Sound 
    /// </summary>
    public class Beep : CodeActivity
    {
        #region Protected Methods

        /// <summary>
        /// Takes no arguments; the sound is whatever Windows maps to its Beep event.
        /// </summary>
        protected override void Execute(CodeActivityContext context)
        {
            System.Media.SystemSounds.Beep.Play();
        }
        #endregion
    }
}
