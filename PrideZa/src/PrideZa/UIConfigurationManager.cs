namespace PrideZa
{
    /// <summary>
    /// Holds the UI settings for the whole process. Until Configure runs they are false and null.
    /// </summary>
    public static class UIConfigurationManager
    {
        public static bool FirstRun { get; set; }
        public static string Language { get; set; }

        /// <summary>
        /// Copies both values once; later changes to the configuration object are not seen here.
        /// </summary>
        public static void Configure(IUIConfiguration configuration)
        {
            FirstRun = configuration.FirstRun;
            Language = configuration.Language;
        }
    }
}
