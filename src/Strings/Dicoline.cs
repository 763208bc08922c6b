namespace ZalmeMex.Strings
{
    /// <summary>
    /// One line of the translation dictionary: an English text and its translation in each loaded
    /// language, in the order of <see cref="LangArray"/>.
    /// </summary>
    public class Dicoline
    {
        /// <summary>
        /// Codes of the loaded languages (from the "#LANG;" line of each file).
        /// </summary>
        public static string[] LangArray;

        /// <summary>
        /// Names of the loaded languages (from the "#LANGUAGE;" line of each file).
        /// </summary>
        public static string[] LanguageArray;

        public string English;

        public string[] Translations;

        public Dicoline(string english)
        {
            English = english;
            Translations = new string[0];
        }
    }
}
