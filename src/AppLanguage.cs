/*
 * Defines seven language values for AppLanguage, starting with English.
 */
namespace sytevik
{
    public enum AppLanguage
    {
        English,
        German,
        French,
        Italian,
        Dutch,
        Portuguese,
        Spanish
    }
}
