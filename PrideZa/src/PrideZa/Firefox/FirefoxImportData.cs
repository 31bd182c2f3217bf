using System.Collections.Generic;

namespace PrideZa.Firefox
{
    /// <summary>
    /// The logins the add-on sends to import, read from JSON such as
    /// {"type":"Import","accounts":[{"url":"...","username":"...","usernameID":"...","password":"...","passwordID":"..."}]}.
    /// Values arrive URL-encoded.
    /// </summary>
    public class FirefoxImportData
    {
        public List<ImportAccount> Accounts { get; set; }

        public FirefoxImportData()
        {
            Accounts = new List<ImportAccount>();
        }

        public class ImportAccount
        {
            public string Url { get; set; }
            public string UserName { get; set; }
            public string UserNameID { get; set; }
            public string Password { get; set; }
            public string PasswordID { get; set; }
        }
    }
}
