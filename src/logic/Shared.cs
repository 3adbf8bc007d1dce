using System.Globalization;
using time.track.logic.Resources.Localization;

namespace time.track.logic
{
    public static class Shared
    {
        /// <summary>
        /// The Resx string of the key in the language "PT", "EN", "FR" or "ES".
        /// </summary>
        public static string Rm_GetString(string key, string language)
        {
            return Resx.ResourceManager.GetString(key, CultureInfo.GetCultureInfo(language.ToLowerInvariant()));
        }
    }
}
