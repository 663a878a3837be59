/*
 * Holds a piece of document text. The constructor stores the string as given, including null or
 * empty.
 */
using UiPath.Word.Activities.Design.Client.Contracts;

namespace UiPath.Word.Activities.Design.Client.Models
{
    internal class WordTextElement : IWordTextElement
    {
        #region Constructors

        public WordTextElement(string text)
        {
            Text = text;
        }

        #endregion

        #region Properties

        public string Text { get; }

        #endregion
    }
}
