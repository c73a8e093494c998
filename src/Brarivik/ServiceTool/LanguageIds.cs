namespace Brarivik.ServiceTool
{
    /// <summary>
    /// Language ids as stored in the settings.
    /// </summary>
    public enum LanguageIds
    {
        German = 7,
        English = 9
    }
}
