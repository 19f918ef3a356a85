// A plain stand-in for the EasyStorage save library (no registry serves it), written from the
// calls that 004_SimpleGame makes: see README.md (stubs). The languages the library's own
// prompts may be shown in.
namespace EasyStorage
{
    public enum Language
    {
        English,
        French,
        Spanish
    }

    public static class EasyStorageSettings
    {
        static Language[] s_supportedLanguages = { Language.English };

        /// <summary>Keeps the languages for the prompts; this stand-in shows none.</summary>
        public static void SetSupportedLanguages(params Language[] languages)
        {
            s_supportedLanguages = languages;
        }
    }
}
