/*
 * Drives the running bridge server over a loopback TCP socket, one connection per request, against
 * a fresh unencrypted XML vault made in a temporary folder for each test. A class fixture starts
 * the FirefoxServer singleton before the first test and stops it after the last. Each test's
 * constructor builds the vault and hands it to DalConfigurationManager through a
 * WPFConfigurationManager, and Dispose clears the provider and deletes the folder. Most tests
 * first save one login through a Save request, then check how Request, NameEnquiry, CheckIfExists,
 * Export and Import treat it. Handlers added to the static AccountAdded event are removed in
 * finally blocks so later tests do not run them.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Newtonsoft.Json.Linq;
using PrideZa.Core;
using PrideZa.DAL;
using PrideZa.Firefox;
using Xunit;

namespace PrideZa.Tests
{
    /// <summary>
    /// The bridge listens on the fixed port 1556 and reads the shared DAL provider, so these tests
    /// run apart from the others.
    /// </summary>
    [CollectionDefinition("FirefoxServer", DisableParallelization = true)]
    public class FirefoxServerCollection
    {
    }

    /// <summary>
    /// Talks to the started FirefoxServer over loopback as the browser add-on does, against an XML
    /// vault in a temporary folder configured as WPFConfigurationManager configures the program.
    /// </summary>
    [Collection("FirefoxServer")]
    public class FirefoxServerTests : IDisposable, IClassFixture<FirefoxServerTests.StartedServer>
    {
        /// <summary>
        /// xUnit creates this fixture once for the class, so the listener starts before the first
        /// test and stops after the last.
        /// </summary>
        public class StartedServer : IDisposable
        {
            public StartedServer() { FirefoxServer.Instance.Start(); }

            public void Dispose() { FirefoxServer.Instance.Stop(); }
        }

        private const string LoginUrl = "https://www.example.com/login";
        private readonly string _folder;

        public FirefoxServerTests()
        {
            // Each test gets its own folder and vault, so a login saved by one test is not seen by
            // another.
            _folder = Path.Combine(Path.GetTempPath(), "prideza-ff-" + Guid.NewGuid().ToString("N"));
            IDbProvider provider = DalConfigurationManager.GetProvider(Path.Combine(_folder, "vault.xml"),
                Constants.DatabaseType.XML, EncryptionProviders.None, null);
            provider.CreateDatabase();
            DalConfigurationManager.Configure(new WPFConfigurationManager { Provider = provider });
        }

        public void Dispose()
        {
            // Clears the shared provider so the server holds no vault after this test.
            DalConfigurationManager.Provider = null;
            try { Directory.Delete(_folder, true); }
            catch (IOException) { }
        }

        /// <summary>
        /// Sends one request ended by 0x17 and reads the reply until the server closes.
        /// </summary>
        private static string Send(string request)
        {
            using (var client = new TcpClient())
            {
                // The timeouts make a missing reply fail the test instead of blocking it.
                client.ReceiveTimeout = 10000;
                client.SendTimeout = 10000;
                client.Connect(IPAddress.Loopback, 1556);
                NetworkStream stream = client.GetStream();
                // The 0x17 character marks the end of the request for the server.
                byte[] data = Encoding.UTF8.GetBytes(request + (char)0x17);
                stream.Write(data, 0, data.Length);

                var reply = new MemoryStream();
                var buffer = new byte[4096];
                int read;
                // Read returns 0 once the server closes the connection, so the whole reply is
                // collected before it is decoded.
                while ((read = stream.Read(buffer, 0, buffer.Length)) > 0) { reply.Write(buffer, 0, read); }
                return Encoding.UTF8.GetString(reply.ToArray());
            }
        }

        private static string Request(string type, string url, string name, params string[] fieldNamesAndValues)
        {
            var fields = new JArray();
            // The arguments are taken as name, value pairs, each marked include, so their count
            // must be even.
            for (int i = 0; i < fieldNamesAndValues.Length; i += 2)
            {
                fields.Add(new JObject { { "name", fieldNamesAndValues[i] }, { "value", fieldNamesAndValues[i + 1] }, { "include", true } });
            }
            return Send(new JObject { { "type", type }, { "url", url }, { "name", name }, { "fields", fields } }.ToString());
        }

        private static JObject RequestJson(string type, string url, params string[] fieldNamesAndValues)
        {
            // The name is sent as null, and the reply text is parsed as a JSON object.
            return JObject.Parse(Request(type, url, null, fieldNamesAndValues));
        }

        private static string SaveLogin()
        {
            // A page field that is not included must not be stored.
            string save = new JObject
            {
                { "type", "Save" }, { "url", Uri.EscapeDataString(LoginUrl) }, { "name", "Example.com" },
                { "fields", new JArray(
                    new JObject { { "name", "Username" }, { "value", "alice" }, { "include", true } },
                    new JObject { { "name", "Username%20Field" }, { "value", "user" }, { "include", true } },
                    new JObject { { "name", "Password" }, { "value", "s3cret" }, { "include", true } },
                    new JObject { { "name", "Password%20Field" }, { "value", "pass" }, { "include", true } },
                    new JObject { { "name", "remember" }, { "value", "on" }, { "include", false } }) }
            }.ToString();
            return Send(save);
        }

        [Fact]
        public void PingAnswersPong()
        {
            Assert.Equal("PONG", Send("{\"type\":\"Ping\"}"));
        }

        [Fact]
        public void SavedLoginIsReturnedForItsUrlOnly()
        {
            // A successful save answers with an empty reply.
            Assert.Equal(string.Empty, SaveLogin());

            IAccount saved = DalConfigurationManager.Provider.GetAccounts().Single();
            // The stored fields are a URL field followed by the included fields in the order sent,
            // with %20 turned into spaces. The excluded remember field is absent.
            Assert.Equal(new[] { "URL", "Username", "Username Field", "Password", "Password Field" }, saved.Fields.Select(f => f.Name));
            Assert.Equal(FieldMetaData.Password, saved.Fields.Single(f => f.Name == "Password").Meta);

            // The saved login matches its own URL. usernameID and passwordID carry the stored
            // Username Field and Password Field values.
            var match = (JObject)RequestJson("Request", LoginUrl)["matches"].Single();
            Assert.Equal("Example.com", (string)match["name"]);
            Assert.Equal("alice", (string)match["username"]);
            Assert.Equal("user", (string)match["usernameID"]);
            Assert.Equal("s3cret", (string)match["password"]);
            Assert.Equal("pass", (string)match["passwordID"]);

            // A different host yields an empty matches array.
            Assert.Empty(RequestJson("Request", "https://other.org/login")["matches"]);
        }

        [Fact]
        public void NameEnquirySuggestsAFreeName()
        {
            SaveLogin();

            JObject reply = RequestJson("NameEnquiry", "https://www.example.com/");

            // The saved name is taken, so the suggestion appends " (2)", and existing lists the
            // name already stored.
            Assert.Equal("Example.com (2)", (string)reply["suggested"]);
            Assert.Equal(new[] { "Example.com" }, reply["existing"].Select(t => (string)t));
        }

        [Fact]
        public void CheckIfExistsMatchesTheSavedLoginOnly()
        {
            SaveLogin();

            // The result is true only when every field value matches; changing just the username
            // makes it false.
            Assert.True((bool)RequestJson("CheckIfExists", LoginUrl, "URL", LoginUrl, "Username", "alice",
                "Username Field", "user", "Password", "s3cret", "Password Field", "pass")["exists"]);
            Assert.False((bool)RequestJson("CheckIfExists", LoginUrl, "URL", LoginUrl, "Username", "bob",
                "Username Field", "user", "Password", "s3cret", "Password Field", "pass")["exists"]);
        }

        [Fact]
        public void ExportListsTheSavedLogin()
        {
            SaveLogin();

            var account = (JObject)JObject.Parse(Send("{\"type\":\"Export\"}"))["accounts"].Single();

            // The hostname comes back escaped and holds only the scheme and host, without the
            // login path.
            Assert.Equal("https://www.example.com", Uri.UnescapeDataString((string)account["hostname"]));
            Assert.Equal("alice", (string)account["username"]);
            Assert.Equal("user", (string)account["usernameField"]);
            Assert.Equal("s3cret", (string)account["password"]);
            Assert.Equal("pass", (string)account["passwordField"]);
        }

        [Fact]
        public void ImportStoresNewLoginsAndReportsOnlyThem()
        {
            SaveLogin();
            // The import group exists beforehand because a new PrideZa.Group needs WPF, which Mono
            // lacks. The reply's localized text needs WPF too, so only the store and event are checked.
            DalConfigurationManager.Provider.AddGroups(new IGroup[] { new GroupBase { ID = "ff", Name = "Firefox Passwords" } }, new NullLogger());
            string[] added = null;
            // The handler records the names the event reports.
            FirefoxServer.AccountAddedDelegate record = (sender, accounts) => { added = accounts.Select(a => a.Name).ToArray(); };
            FirefoxServer.Instance.AccountAdded += record;
            try
            {
                Send(new JObject { { "type", "Import" }, { "accounts", new JArray(new JObject
                    { { "url", "https://other.org/login" }, { "username", "bob" }, { "usernameID", "user" }, { "password", "pw" }, { "passwordID", "pass" } }) } }.ToString());
            }
            finally { FirefoxServer.Instance.AccountAdded -= record; }

            // Only the imported account is reported, not the login saved earlier. Its name is the
            // host with the first letter upper-cased.
            Assert.Equal(new[] { "Other.org" }, added);
            // Imported accounts go into the group with ID ff created above.
            Assert.Equal("ff", DalConfigurationManager.Provider.GetAccounts().Single(a => a.Name == "Other.org").ParentID);
        }

        [Fact]
        public void RequestWithoutAnOpenVaultGetsNotLoggedIn()
        {
            // With a NullDbProvider configured, a Request gets an error reply instead of matches.
            DalConfigurationManager.Configure(new WPFConfigurationManager { Provider = new NullDbProvider() });

            Assert.Equal("Not logged in to PrideZa", (string)RequestJson("Request", LoginUrl)["error"]);
        }

        [Fact]
        public void FailedSaveRepliesWithValidErrorJson()
        {
            const string message = "cannot store \"Example.com\"";
            // The handler throws while the save runs. The message contains quotes, so the reply
            // parses as JSON only if they are escaped, and its error field must carry the message
            // unchanged.
            FirefoxServer.AccountAddedDelegate failing = (sender, accounts) => { throw new InvalidOperationException(message); };
            FirefoxServer.Instance.AccountAdded += failing;
            try
            {
                Assert.Equal(message, (string)JObject.Parse(SaveLogin())["error"]);
            }
            finally { FirefoxServer.Instance.AccountAdded -= failing; }
        }

        [Fact]
        public void MalformedRequestClosesTheConnection()
        {
            // Text that is not JSON gets this header line as the whole reply, and the connection
            // is then closed.
            Assert.Equal("Connection: Close\r\n", Send("this is not json"));
        }
    }
}
