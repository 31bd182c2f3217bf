/*
 * Keeps the language setting in a static property, copied from a configuration object by
 * Configure.
 */
namespace PrideZa.Core
{
    public static class CoreConfigurationManager
    {
        public static string Language { get; set; }

        public static void Configure(ICoreConfiguration configuration)
        {
            Language = configuration.Language;
        }
    }
}
