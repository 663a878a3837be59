namespace UiPath.Studio.App.Desktop.Controls
{
    public static class SearchControlExtensions
    {
        /// <summary>Puts the keyboard focus in the search box with its text selected, so that typing replaces it.</summary>
        public static void FocusAndSelectTextBox(this SearchControl searchControl)
        {
            searchControl.Focus();
            searchControl.SelectAll();
        }
    }
}
