namespace PrideZa.Firefox
{
    /// <summary>
    /// A login sent to the add-on on export; the member names are those of the JSON it reads.
    /// </summary>
    public class FirefoxExportAccount
    {
        public string hostname { get; set; }
        public string username { get; set; }
        public string usernameField { get; set; }
        public string password { get; set; }
        public string passwordField { get; set; }
    }
}
