/*
 * Runs a loopback TCP service for a browser extension that reads and saves website logins.
 * Connections are accepted asynchronously, and each client is read on a BackgroundWorker until its
 * text ends with a 0x17 character. The request is then deserialized from JSON into a
 * FirefoxRequest and dispatched on its Type to lookup, save, import or export handlers backed by
 * DalConfigurationManager.Provider. Handlers return JObject text, which is sent back as UTF-8
 * before the socket is closed. Only accounts whose template ID matches _websiteTemplate are read.
 * Names and values sent to the client are URL-encoded with '+' turned back into spaces.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Net.Sockets;
using System.Net;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using PrideZa.Core;
using PrideZa.DAL;
using System.Net.NetworkInformation;
using System.Text.RegularExpressions;
using System.Diagnostics;
using System.Web;
using System.IO;
using System.Threading;

namespace PrideZa.Firefox
{
    /// <summary>
    /// Exposes Start/Stop, the IsStarted toggle and per-stage events. PropertyChanged lets a UI
    /// bind to its settings.
    /// </summary>
    public class FirefoxServer : INotifyPropertyChanged
    {
        /// <summary>
        /// Created eagerly when the type is first used. The constructor is public, so callers can
        /// still make separate instances.
        /// </summary>
        private static FirefoxServer _instance = new FirefoxServer();

        /// <summary>
        /// Raised on the accept callback thread once per accepted client. The request-stage events
        /// below are raised on that client's worker thread.
        /// </summary>
        public event EventHandler ClientConnected;
        /// <summary>
        /// Raised after every Receive pass, not only once per request. RequestParsed follows each
        /// Parse call in the same pass.
        /// </summary>
        public event EventHandler RequestReceived;
        public event EventHandler RequestParsed;
        /// <summary>
        /// RequestProcessed and EndRequest fire only when ProcessRequest runs, that is, after a
        /// complete request was read.
        /// </summary>
        public event EventHandler RequestProcessed;
        public event EventHandler EndRequest;
        /// <summary>
        /// Carries the single account from a Save request, or the whole batch from an import, which
        /// may be empty.
        /// </summary>
        public event AccountAddedDelegate AccountAdded;
        public delegate void AccountAddedDelegate(object sender, IEnumerable<IAccount> accounts);

        public static FirefoxServer Instance { get { return _instance; } }

        /// <summary>
        /// Reports whether the listener's socket is bound. The setter calls Start or Stop only when
        /// the state actually differs, but it raises PropertyChanged on every assignment.
        /// </summary>
        public bool IsStarted
        {
            get
            {
                return listener.Server != null && listener.Server.IsBound;
            }
            set
            {
                if (value)
                {
                    if (listener.Server == null || !listener.Server.IsBound)
                    {
                        Start();
                    }
                }
                else
                {
                    if (listener != null && listener.Server != null && listener.Server.IsBound)
                    {
                        Stop();
                    }
                }
                OnPropertyChanged("IsStarted");
            }
        }

        private ILogProvider _logger;
        public ILogProvider Logger
        {
            get { return _logger; }
            set { _logger = value; OnPropertyChanged("Logger"); }
        }

        /// <summary>
        /// Start builds its listener from these two fields, so changes take effect on the next
        /// Start.
        /// </summary>
        private int port = 1556;
        private IPAddress listenAddress = IPAddress.Loopback;
        /// <summary>
        /// Maps a worker thread's managed ID to its client socket. It is static and shared across
        /// instances, so every write is done under a lock on the dictionary. A reused thread ID
        /// overwrites the earlier entry.
        /// </summary>
        private static Dictionary<int, Socket> SocketMap = new Dictionary<int, Socket>();
        private TcpListener listener;
        /// <summary>
        /// Timeout in milliseconds, measured from the start of the worker with
        /// Environment.TickCount.
        /// </summary>
        private int _requestTimeout = 30000;
        public int RequestTimeout { get { return _requestTimeout; } set { _requestTimeout = value; OnPropertyChanged("RequestTimeout"); } }
        /// <summary>
        /// The ID "_pass" is the filter every handler uses to select website accounts, and it is
        /// the template assigned to accounts created here.
        /// </summary>
        private readonly ITemplate _websiteTemplate = new TemplateBase { Name = "URL", ID = "_pass" };

        /// <summary>
        /// Builds an unstarted listener so that IsStarted can query listener.Server before Start is
        /// ever called.
        /// </summary>
        public FirefoxServer()
        {
            // Logger is set first so the catch below has something to log to.
            Logger = new NullLogger();

            try { listener = new TcpListener(listenAddress, port); }
            catch (Exception ex) { Logger.Log(ex.Message, true); }
        }

        public void Start()
        {
            // The check runs before any socket work, so a bad port throws PrideZaException with
            // code 200 to the caller instead of being logged.
            if (port < 1 || port > 65536) { throw new PrideZaException("Port must be between 1 and 65536", 200); }

            try
            {
                // A fresh listener replaces the existing one, so the current listenAddress and
                // port are used.
                listener = new TcpListener(listenAddress, port);
                listener.Start();
                // IPAddress.Any is displayed as "localhost"; any other address is displayed as-is.
                Logger.Log(string.Format("Server started, listening {0}:{1}", listenAddress == IPAddress.Any ? "localhost" : listenAddress.ToString(), port));
                // Starts the accept chain. Each OnAccept call queues the next accept.
                listener.BeginAcceptTcpClient(OnAccept, null);
            }
            catch (Exception ex) { Logger.Log(string.Format("Error starting Firefox server: {0}", ex.Message)); }
        }

        /// <summary>
        /// After listener.Stop the pending accept callback still runs. OnAccept checks IsStarted
        /// first, so it does not queue another accept.
        /// </summary>
        public void Stop()
        {
            Logger.Log(new StatusMessage("Stopping server...", StatusMessage.StatusMessageType.Status, true));

            try { listener.Stop(); Logger.Log("Stopped"); }
            catch (Exception ex) { Logger.Log(string.Format("Error stopping Firefox server: {0}", ex.Message)); }
        }

        private void OnAccept(IAsyncResult ar)
        {
            try
            {
                // Skips the callback that runs after Stop, when the listener is no longer bound.
                if (IsStarted)
                {
                    // The next accept is queued before this one is completed. A failing
                    // EndAcceptTcpClient is logged by the outer catch, but the listener keeps
                    // accepting.
                    listener.BeginAcceptTcpClient(OnAccept, null);

                    TcpClient client = listener.EndAcceptTcpClient(ar);

                    Logger.Log(string.Format("{0} connected", client.Client.RemoteEndPoint));

                    if (ClientConnected != null) { ClientConnected(this, EventArgs.Empty); }

                    // Each client runs on its own BackgroundWorker, so a slow client does not hold
                    // up the accept loop.
                    BackgroundWorker worker = new BackgroundWorker();
                    worker.DoWork += delegate
                    {
                        RequestContext requestContext = new RequestContext(client.Client);

                        // store reference to client in map
                        lock (SocketMap) { SocketMap[Thread.CurrentThread.ManagedThreadId] = client.Client; }

                        int StartTime = Environment.TickCount;
                        int bytesRead = 0;

                        try
                        {
                            do
                            {
                                // The timeout is checked only at the top of each pass. It throws
                                // code 408, which the catch below turns into TerminateClient.
                                if (Environment.TickCount > (StartTime + RequestTimeout)) { throw new FirefoxException("Request Timeout", 408); }

                                try
                                {
                                    // Each Receive overwrites the buffer from offset 0. Only the
                                    // bytesRead bytes are decoded and appended to the accumulated
                                    // text.
                                    bytesRead = requestContext.Socket.Receive(requestContext.RequestBuffer.Buffer, 0, requestContext.RequestBuffer.Buffer.Length, SocketFlags.None);

                                    // A zero-byte read appends nothing. The loop then keeps going
                                    // until the terminator is seen or the timeout fires.
                                    if (bytesRead > 0) { requestContext.RequestBuffer.RequestBuilder.Append(Encoding.UTF8.GetString(requestContext.RequestBuffer.Buffer, 0, bytesRead)); }

                                    if (RequestReceived != null) { RequestReceived(this, EventArgs.Empty); }

                                    // Parse sets ReceiveFinished once the accumulated text ends
                                    // with 0x17, which ends the loop.
                                    Parse(requestContext);

                                    if (RequestParsed != null) { RequestParsed(this, EventArgs.Empty); }
                                }
                                catch (SocketException ex)
                                {
                                    // These three errors are treated as transient: the worker
                                    // waits 30 ms and receives again. Any other socket error
                                    // propagates out of DoWork instead of reaching
                                    // TerminateClient.
                                    if (ex.SocketErrorCode == SocketError.WouldBlock || ex.SocketErrorCode == SocketError.IOPending || ex.SocketErrorCode == SocketError.NoBufferSpaceAvailable)
                                    { Thread.Sleep(30); }
                                    else { throw; }
                                }
                            } while (!requestContext.RequestBuffer.ReceiveFinished);

                            // Runs only after the terminator has been received.
                            ProcessRequest(requestContext);
                        }
                        catch (FirefoxException ffEx)
                        {
                            TerminateClient(requestContext, ffEx);
                        }
                    };
                    worker.RunWorkerAsync();
                }
            }
            catch (Exception ex) { Logger.Log("Socket error: " + ex.Message, true); }
        }

        /// <summary>
        /// Completes a request when the accumulated text ends with 0x17. The terminator is replaced
        /// in place with a space so the JSON deserializer sees only trailing whitespace. For
        /// example, with Position 0, the text "{\"Type\":3}" followed by 0x17 is at least two
        /// characters long. Its last character is checked, it is replaced, and ReceiveFinished
        /// becomes true.
        /// </summary>
        public void Parse(RequestContext context)
        {
            if (context == null || context.RequestBuffer == null) { throw new ArgumentNullException("context", "Request cannot be null"); }

            int position = context.RequestBuffer.Position;
            int length = context.RequestBuffer.RequestBuilder.Length;
            // Position is not advanced here, so with Position 0 every text of two or more
            // characters is checked on each call.
            if (position < length - 1)
            {
                string data = context.RequestBuffer.RequestBuilder.ToString();
                if (data.Length > 0 && data[data.Length - 1] == (char)0x17)
                {
                    // Replace changes every 0x17 in the builder, not only the last one.
                    context.RequestBuffer.RequestBuilder.Replace((char)0x17, ' ');
                    context.RequestBuffer.ReceiveFinished = true;

                    Logger.Log(string.Format("<-[{0}]-", context.RemoteIP) + string.Format(" ({0} chars)", context.RequestBuffer.RequestBuilder.Length), StatusMessage.StatusMessageType.Other);
                }
            }
        }

        /// <summary>
        /// Deserializes the complete text, dispatches on request.Type, sends the response and
        /// closes the socket. Errors raised inside a handler are returned to the client as an
        /// "error" object. Deserialization or send failures go to TerminateClient instead.
        /// </summary>
        private void ProcessRequest(RequestContext context)
        {
            try
            {
                FirefoxRequest request = JsonConvert.DeserializeObject<FirefoxRequest>(context.RequestBuffer.RequestBuilder.ToString());

                string responseData = string.Empty;
                try
                {
                    // Save, and any type not listed, leave responseData empty, so an empty body is
                    // sent.
                    switch (request.Type)
                    {
                        case RequestType.CheckIfExists:
                            responseData = FindExactMatch(request);
                            break;
                        case RequestType.NameEnquiry:
                            responseData = FindAccountNames(request);
                            break;
                        case RequestType.Ping:
                            responseData = "PONG";
                            break;
                        case RequestType.Request:
                            responseData = FindAccounts(request);
                            break;
                        case RequestType.Save:
                            AddAccount(request);
                            break;
                        case RequestType.Import:
                            // Import re-reads the raw request text because it carries a different
                            // shape, FirefoxImportData.
                            responseData = ImportFromFirefox(context.RequestBuffer.RequestBuilder.ToString());
                            break;
                        case RequestType.Export:
                            responseData = ExportToFirefox();
                            break;
                        default:
                            break;
                    }
                }
                catch (Exception ex)
                {
                    // The client still gets a response, for example {"error": "Invalid URI: ..."},
                    // instead of a dropped connection.
                    responseData = new JObject { { "error", ex.Message } }.ToString();
                }

                Logger.Log(string.Format("  -[{0}]->", context.RemoteIP) + string.Format(" ({0} chars)", responseData.Length), StatusMessage.StatusMessageType.Other);

                // No terminator is added to the response. Closing the socket below marks its end
                // for the client.
                context.Socket.Send(Encoding.UTF8.GetBytes(responseData));

            }
            catch (FirefoxException ffEx)
            {
                TerminateClient(context, ffEx);
            }
            catch (Exception ex)
            {
                // Non-protocol failures, such as malformed JSON, are reported to the client as
                // code 500.
                TerminateClient(context, new FirefoxException(ex.Message, ex.InnerException, 500));
                Logger.Log(ex.Message, true);
            }

            // Both events run whether processing succeeded or the client was terminated.
            if (RequestProcessed != null) { RequestProcessed(this, EventArgs.Empty); }

            context.Socket.Close();

            if (EndRequest != null) { EndRequest(this, EventArgs.Empty); }
        }

        string FindExactMatch(FirefoxRequest request)
        {
            JObject outputObject = new JObject();

            try
            {
                if (!DalConfigurationManager.Provider.IsConnected)
                {
                    outputObject.Add("error", "Not logged in to PrideZa");
                }
                else
                {
                    var accounts = DalConfigurationManager.Provider.GetAccounts().Where(a => a.Template.ID == _websiteTemplate.ID);
                    bool exists = false;
                    // A malformed URL throws here, so the outer catch adds only "error" and the
                    // response has no "exists".
                    string url = StripURL(new Uri(request.URL), false);
                    var fields = request.Fields;

                    foreach (var account in accounts)
                    {
                        var field = account.Fields.FirstOrDefault(f => f.Name == "URL");
                        if (field != null && field.Value.Contains(url))
                        {
                            try
                            {
                                if (account.Fields.Count != request.Fields.Count) { continue; }

                                var isMatch = true;
                                foreach (var requestField in fields)
                                {
                                    string fieldName = HttpUtility.UrlDecode(requestField.Name);
                                    string fieldValue = HttpUtility.UrlDecode(requestField.Value);
                                    // Field names are compared case-insensitively after
                                    // URL-decoding. Values must match exactly.
                                    var acctField = account.Fields.FirstOrDefault(f => f.Name.Equals(fieldName, StringComparison.InvariantCultureIgnoreCase));
                                    if (acctField != null && acctField.Value != fieldValue) { isMatch = false; }
                                }

                                if (isMatch)
                                {
                                    exists = true;
                                    break;
                                }
                            }
                            catch (Exception ex)
                            {
                                // A second "error" here would throw, because Json.NET rejects
                                // duplicate property names. The outer catch then swallows its own
                                // Add failure too.
                                outputObject.Add("error", ex.Message);
                            }
                        }
                    }

                    // Respond to the client
                    outputObject.Add("exists", exists);
                }
            }
            catch (Exception outerEx)
            {
                // The nested try stops a duplicate "error" key from escaping this method.
                try { outputObject.Add("error", outerEx.Message); }
                catch { }
            }

            return outputObject.ToString();
        }

        /// <summary>
        /// Returns {"suggested": name, "existing": [names]} for the page URL. "existing" lists
        /// every website account with a URL field, not only those for this page.
        /// </summary>
        string FindAccountNames(FirefoxRequest request)
        {
            // GetAccounts is called outside the try. If it throws, ProcessRequest's handler catch
            // reports the error.
            var accounts = DalConfigurationManager.Provider.GetAccounts().Where(a => a.Template.ID == _websiteTemplate.ID);
            JObject outputObject = new JObject();

            try
            {
                // The URL is parsed before the login check, so a bad URL yields an error even when
                // logged out.
                Uri requestUri = new Uri(request.URL);
                if (!DalConfigurationManager.Provider.IsConnected)
                {
                    outputObject.Add("error", "Not logged in to PrideZa");
                }
                else
                {
                    string suggested = Utils.GetNextAvailableName(StripURL(requestUri, true), accounts.Select(a => a.Name));
                    // UrlEncode writes spaces as '+' and a literal '+' as %2B. Replacing '+' with
                    // ' ' therefore restores spaces without confusing them with plus signs.
                    outputObject.Add("suggested", HttpUtility.UrlEncode(suggested).Replace('+', ' '));
                    JArray namesArray = new JArray();

                    foreach (var a in accounts)
                    {
                        try
                        {
                            var urlField = a.Fields.FirstOrDefault(f => f.Name == "URL");
                            if (urlField == null) { continue; }

                            namesArray.Add(HttpUtility.UrlEncode(a.Name).Replace('+', ' '));
                        }
                        catch
                        {
                            _logger.Log("Account has been modified since it was saved", true);
                        }
                    }

                    // Respond to the client
                    outputObject.Add("existing", namesArray);
                }
            }
            catch (Exception ex) { _logger.Log(ex.Message, true); outputObject.Add("error", ex.Message); }

            return outputObject.ToString();
        }

        /// <summary>
        /// Returns {"matches": [...]} with one entry per website account whose URL field is empty
        /// or wildcard-matches the request URL. An account with an empty URL is offered on every
        /// page.
        /// </summary>
        string FindAccounts(FirefoxRequest request)
        {
            var accounts = DalConfigurationManager.Provider.GetAccounts().Where(a => a.Template.ID == _websiteTemplate.ID);
            JObject outputObject = new JObject();

            try
            {
                if (!DalConfigurationManager.Provider.IsConnected)
                {
                    outputObject.Add("error", "Not logged in to PrideZa");
                }
                else
                {
                    // Find any saved credentials for the URL that was passed
                    JArray credentials = new JArray();

                    foreach (var a in accounts)
                    {
                        var urlField = a.Fields.FirstOrDefault(f => f.Name == "URL");
                        if (urlField == null) { continue; }

                        var accountURL = urlField.Value;

                        if (string.IsNullOrEmpty(accountURL) || new WildcardUrl(accountURL).Matches(request.URL))
                        {
                            JObject cred = new JObject();
                            cred.Add("name", HttpUtility.UrlEncode(a.Name).Replace('+', ' '));

                            // A "Username Field" entry marks the imported login shape. Only its
                            // four named fields are sent, under fixed keys.
                            if (a.Fields.Any(f => f.Name == "Username Field"))
                            {
                                try
                                {
                                    // If any of the four fields is absent, FirstOrDefault returns
                                    // null and .Value throws. The catch then logs the error, and
                                    // the partly filled cred is still added below.
                                    cred.Add("username", HttpUtility.UrlEncode(a.Fields.FirstOrDefault(f => f.Name == "Username").Value).Replace('+', ' '));
                                    cred.Add("usernameID", HttpUtility.UrlEncode(a.Fields.FirstOrDefault(f => f.Name == "Username Field").Value).Replace('+', ' '));
                                    cred.Add("password", HttpUtility.UrlEncode(a.Fields.FirstOrDefault(f => f.Name == "Password").Value).Replace('+', ' '));
                                    cred.Add("passwordID", HttpUtility.UrlEncode(a.Fields.FirstOrDefault(f => f.Name == "Password Field").Value).Replace('+', ' '));
                                }
                                catch
                                {
                                    _logger.Log("Account has been modified since it was saved", true);
                                    // Account fields do not match template, must have been modified since it was imported
                                }
                            }
                            else
                            {
                                // Website account. Pass all fields to support arbitrary configuration
                                JArray fieldArray = new JArray();
                                // Every field is sent, including URL, as name/value pairs, so the
                                // extension can fill forms of any layout.
                                foreach (var f in a.Fields)
                                {
                                    JObject jField = new JObject();
                                    jField.Add("name", HttpUtility.UrlEncode(f.Name).Replace('+', ' '));
                                    jField.Add("value", HttpUtility.UrlEncode(f.Value).Replace('+', ' '));
                                    fieldArray.Add(jField);
                                }
                                cred.Add("fields", fieldArray);
                            }

                            credentials.Add(cred);
                        }
                    }

                    outputObject.Add("matches", credentials);
                }
            }
            catch (Exception ex)
            {
                _logger.Log(ex.Message, true);
                // Only a fixed message reaches the client. The exception text goes to the log.
                try { outputObject.Add("error", "Could not parse account"); }
                catch { }
            }

            return outputObject.ToString();
        }

        /// <summary>
        /// Saves a new website account from a Save request. URL is stored first with SortIndex 0,
        /// then each field marked Include follows in request order with indexes 1, 2 and so on.
        /// There is no login check here; the provider call is the only guard.
        /// </summary>
        void AddAccount(FirefoxRequest request)
        {
            var account = new AccountBase
            {
                Name = HttpUtility.UrlDecode(request.Name),
                Icon = "network",
                Template = _websiteTemplate
            };

            int i = -1;
            account.Fields.Add(new FieldBase { Name = "URL", Value = HttpUtility.UrlDecode(request.URL), Meta = FieldMetaData.Url, SortIndex = ++i });

            var includedFields = request.Fields.Where(f => f.Include);

            foreach (FirefoxRequest.RequestField field in includedFields)
            {
                var a = new FieldBase
                {
                    Name = HttpUtility.UrlDecode(field.Name),
                    Value = HttpUtility.UrlDecode(field.Value),
                    Meta = field.Name.ToLowerInvariant().Contains("pass") ? FieldMetaData.Password : FieldMetaData.None,
                    SortIndex = ++i
                };
                account.Fields.Add(a);
            }

            var accounts = new IAccount[] { account };
            // The same one-element array is passed to the provider and to AccountAdded.
            DalConfigurationManager.Provider.AddAccounts(accounts, Logger);

            if (AccountAdded != null) { AccountAdded(this, accounts); }
        }

        /// <summary>
        /// Imports browser logins from the raw request JSON into the "Firefox Passwords" group,
        /// which is created if it does not exist. A login is skipped when a stored website account
        /// has exactly the same decoded URL and Username. Each new account gets a unique name and
        /// five fields. The response holds a localized count, plus "error" when any URL was invalid
        /// or a step threw.
        /// </summary>
        public string ImportFromFirefox(string rawData)
        {
            List<string> errors = new List<string>();
            JObject outputObject = new JObject();
            int imports = 0;

            try
            {
                if (!DalConfigurationManager.Provider.IsConnected)
                {
                    outputObject.Add("error", "Not logged in to PrideZa");
                }
                else
                {
                    var accounts = DalConfigurationManager.Provider.GetAccounts().Where(a => a.Template.ID == _websiteTemplate.ID);
                    var groups = DalConfigurationManager.Provider.GetGroups();
                    FirefoxImportData importData = JsonConvert.DeserializeObject<FirefoxImportData>(rawData);

                    // Find the matching group for the import
                    var importGroup = groups.FirstOrDefault(g => g.Name.Equals("Firefox Passwords", StringComparison.InvariantCultureIgnoreCase));
                    if (importGroup == null)
                    {
                        importGroup = new Group { Name = "Firefox Passwords" };
                        DalConfigurationManager.Provider.AddGroups(new IGroup[] { importGroup }, _logger);
                    }

                    // Get the list of existing account names
                    var cachedNames = accounts.Select(a => a.Name).ToList();

                    // Import the accounts
                    List<IAccount> accts = new List<IAccount>();
                    foreach (var account in importData.Accounts)
                    {
                        string url = HttpUtility.UrlDecode(account.Url);
                        string username = HttpUtility.UrlDecode(account.UserName);

                        bool alreadyExists = false;
                        // Duplicates are checked only against stored accounts, not against earlier
                        // entries in the same import.
                        foreach (var a in accounts)
                        {
                            var urlField = a.Fields.FirstOrDefault(f => f.Name == "URL");
                            if (urlField != null && url == urlField.Value)
                            {
                                var usernameField = a.Fields.FirstOrDefault(f => f.Name == "Username");
                                if (usernameField != null && usernameField.Value == username) { alreadyExists = true; break; }
                            }
                        }
                        if (alreadyExists) { continue; }

                        // Generate an account name
                        Uri uri;
                        // An invalid URL is recorded and skipped, and the rest of the import
                        // continues.
                        if (!Uri.TryCreate(url, UriKind.Absolute, out uri)) { errors.Add("Invalid URL: " + url + "\n"); continue; }
                        string acctName = Utils.GetNextAvailableName(StripURL(uri, true), cachedNames);
                        cachedNames.Add(acctName);

                        var acct = new AccountBase { Template = _websiteTemplate, Name = acctName, ParentID = importGroup.ID, Icon = "network" };
                        int i = -1;
                        // Fields are stored in a fixed order, with SortIndex 0 to 4: URL,
                        // Username, Username Field, Password, Password Field.
                        acct.Fields.Add(new FieldBase { Name = "URL", Value = HttpUtility.UrlDecode(account.Url), Meta = FieldMetaData.Url, SortIndex = ++i });
                        acct.Fields.Add(new FieldBase { Name = "Username", Value = HttpUtility.UrlDecode(account.UserName), Meta = FieldMetaData.None, SortIndex = ++i });
                        acct.Fields.Add(new FieldBase { Name = "Username Field", Value = HttpUtility.UrlDecode(account.UserNameID), Meta = FieldMetaData.None, SortIndex = ++i });
                        acct.Fields.Add(new FieldBase { Name = "Password", Value = HttpUtility.UrlDecode(account.Password), Meta = FieldMetaData.Password, SortIndex = ++i });
                        acct.Fields.Add(new FieldBase { Name = "Password Field", Value = HttpUtility.UrlDecode(account.PasswordID), Meta = FieldMetaData.None, SortIndex = ++i });
                        accts.Add(acct);
                        imports++;
                    }

                    // Called even when nothing was new, in which case the list is empty.
                    DalConfigurationManager.Provider.AddAccounts(accts, _logger);

                    if (AccountAdded != null) { AccountAdded(this, accts); }

                    // Respond to the client
                    string responsesString = I18nUtils.GetString("Strings", "ExportedNumFmt", new string[] { imports.ToString() });
                    _logger.Log(responsesString, StatusMessage.StatusMessageType.Status);
                    outputObject.Add("response", HttpUtility.UrlEncode(responsesString).Replace('+', ' '));
                }
            }
            catch (Exception ex)
            {
                _logger.Log(ex.Message, StatusMessage.StatusMessageType.Error);
                errors.Add(ex.Message + "\n");
            }

            // Errors are concatenated, each ending in "\n". "response" and "error" can both appear
            // in one reply.
            if (errors.Any()) { outputObject.Add("error", string.Concat(errors)); }

            return outputObject.ToString();
        }

        /// <summary>
        /// Returns {"accounts": [...]} with one entry for each website account that has a URL,
        /// Username and Password. The URL is reduced to scheme and host. An account that fails, for
        /// example on an unparsable URL or a missing Username Field or Password Field, is logged
        /// and left out without stopping the export.
        /// </summary>
        public string ExportToFirefox()
        {
            List<string> errors = new List<string>();
            JObject outputObject = new JObject();

            try
            {
                if (!DalConfigurationManager.Provider.IsConnected)
                {
                    outputObject.Add("error", "Not logged in to PrideZa");
                }
                else
                {
                    var accounts = DalConfigurationManager.Provider.GetAccounts().Where(a => a.Template.ID == _websiteTemplate.ID);
                    List<FirefoxExportAccount> exportedAccounts = new List<FirefoxExportAccount>();

                    foreach (var a in accounts)
                    {
                        var urlField = a.Fields.FirstOrDefault(f => f.Name == "URL");
                        if (urlField == null) { continue; }

                        string url = urlField.Value;
                        try
                        {
                            url = StripURL(new Uri(url), false);
                            if (url.Length <= 10) { continue; }

                            var usernameField = a.Fields.FirstOrDefault(f => f.Name == "Username");
                            var passwordField = a.Fields.FirstOrDefault(f => f.Name == "Password");

                            if (usernameField == null || passwordField == null) { continue; }

                            var account = new FirefoxExportAccount()
                            {
                                hostname = HttpUtility.UrlEncode(url).Replace('+', ' '),
                                username = HttpUtility.UrlEncode(usernameField.Value).Replace('+', ' '),
                                usernameField = HttpUtility.UrlEncode(a.Fields.FirstOrDefault(f => f.Name == "Username Field").Value).Replace('+', ' '),
                                password = HttpUtility.UrlEncode(passwordField.Value).Replace('+', ' '),
                                passwordField = HttpUtility.UrlEncode(a.Fields.FirstOrDefault(f => f.Name == "Password Field").Value).Replace('+', ' ')
                            };

                            // Add the account to the export
                            exportedAccounts.Add(account);
                        }
                        catch (Exception e) { _logger.Log("Invalid account: " + e.Message, true); }
                    }

                    // The list is serialized with FirefoxExportAccount's property names as
                    // declared.
                    outputObject.Add("accounts", JToken.FromObject(exportedAccounts));
                }
            }
            catch (Exception ex)
            {
                _logger.Log(ex.Message, StatusMessage.StatusMessageType.Error);
                errors.Add(ex.Message + "\n");
            }

            if (errors.Count > 0) { outputObject.Add("error", string.Concat(errors)); }

            return outputObject.ToString();
        }

        /// <summary>
        /// Sends a plain "Connection: Close" line and closes the socket. A send or close failure is
        /// logged instead of being thrown.
        /// </summary>
        void TerminateClient(RequestContext context, FirefoxException fEx)
        {
            try
            {
                string response = "Connection: Close\r\n";

                _logger.Log(string.Format("      -[{0}]->", context.RemoteIP) + response, StatusMessage.StatusMessageType.Other);

                context.Socket.Send(Encoding.UTF8.GetBytes(response));

                context.Socket.Close();

                _logger.Log("Connection terminated: " + fEx.Message, true);
            }
            catch (Exception ex) { _logger.Log("Socket error: " + ex.Message, true); }
        }

        public static string StripURL(Uri url, bool makePretty)
        {
            var ResponseBuilder = new StringBuilder();

            try
            {
                string Scheme = url.Scheme.ToLowerInvariant();
                string Domain = url.Host;

                if (makePretty)
                {
                    if (url.IsFile)
                    {
                        int queryPosition = url.LocalPath.IndexOf("?");
                        // The path is cut at '?' only when the '?' is not its last character.
                        string trimmed = queryPosition < 0 || queryPosition >= url.LocalPath.Length - 1
                            ? url.LocalPath : url.LocalPath.Substring(0, queryPosition);
                        string fileName = Path.GetFileName(trimmed);

                        // With no '/' in the name, index is 0 and the whole name is kept. An empty
                        // name appends nothing.
                        int index = fileName.LastIndexOf("/") + 1;
                        if (index == fileName.Length) { ResponseBuilder.Append(fileName); }
                        else { ResponseBuilder.Append(fileName.Substring(index)); }
                    }
                    else if (Domain.StartsWith("www."))
                    {
                        ResponseBuilder.Append(Domain.Substring(4, 1).ToUpper())
                            .Append(Domain.Substring(5));
                    }
                    else
                    {
                        ResponseBuilder.Append(Domain.Substring(0, 1).ToUpper())
                            .Append(Domain.Substring(1));
                    }
                }
                else
                {
                    ResponseBuilder.Append(Scheme).Append("://");
                    if (url.IsFile) { ResponseBuilder.Append(url.PathAndQuery); }
                    else { ResponseBuilder.Append(url.Host); }
                }
            }
            catch { ResponseBuilder.Append(url); }

            // After an exception the result is the URI's string form, appended after anything
            // already written.
            return ResponseBuilder.ToString();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raised synchronously on the caller's thread with the given property name.
        /// </summary>
        protected virtual void OnPropertyChanged(string strPropertyName)
        {
            if (PropertyChanged != null) { PropertyChanged(this, new PropertyChangedEventArgs(strPropertyName)); }
        }
    }
}
