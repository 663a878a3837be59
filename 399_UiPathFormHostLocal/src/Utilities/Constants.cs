/*
 * Maps theme keys to title bar hex colours. The keys are lowercase because lookups lowercase the
 * theme first, and the default key also serves as the fallback.
 */
using System.Collections.Generic;

namespace UiPath.Form.Host.Local.Utilities 
{
    public static class Constants
    {
        public static readonly string DefaultTitlebarKey = "default";
        public static readonly Dictionary<string, string> TitlebarBackgroundColors
        = new Dictionary<string, string>()
          {
              { DefaultTitlebarKey, "#0674BF" },
              { "light", "#0674BF" },
              { "dark", "#2D2D30" }
          };
    }
}
