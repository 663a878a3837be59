using System.Globalization;

namespace UiPath.Activities.System.Text
{
    public enum ChangeCaseOptions { UpperCase, LowerCase, TitleCase, SentenceCase }

    /// <summary>Converts a text to upper, lower, title or sentence case in the current culture.</summary>
    public class ChangeCase
    {
        public static string ConvertTextToTargetCase(string text, ChangeCaseOptions target)
        {
            if (string.IsNullOrEmpty(text))
                return text;
            var textInfo = CultureInfo.CurrentCulture.TextInfo;
            switch (target)
            {
                case ChangeCaseOptions.UpperCase:
                    return textInfo.ToUpper(text);
                case ChangeCaseOptions.LowerCase:
                    return textInfo.ToLower(text);
                case ChangeCaseOptions.TitleCase:
                    return textInfo.ToTitleCase(textInfo.ToLower(text));
                default:
                    var lower = textInfo.ToLower(text);
                    var chars = lower.ToCharArray();
                    var startOfSentence = true;
                    for (var i = 0; i < chars.Length; i++)
                    {
                        if (char.IsLetter(chars[i]))
                        {
                            if (startOfSentence)
                                chars[i] = textInfo.ToUpper(chars[i]);
                            startOfSentence = false;
                        }
                        else if (chars[i] == '.' || chars[i] == '!' || chars[i] == '?')
                        {
                            startOfSentence = true;
                        }
                    }
                    return new string(chars);
            }
        }
    }
}
