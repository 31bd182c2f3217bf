using System.Collections.Generic;

namespace PrideZa.Firefox
{
    public enum RequestType
    {
        CheckIfExists,
        NameEnquiry,
        Ping,
        Request,
        Save,
        Import,
        Export
    }

    /// <summary>
    /// A request from the browser add-on, read from JSON such as
    /// {"type":"Save","url":"...","name":"...","fields":[{"name":"...","value":"...","include":true}]}.
    /// Names and values arrive URL-encoded.
    /// </summary>
    public class FirefoxRequest
    {
        public RequestType Type { get; set; }
        public string URL { get; set; }
        public string Name { get; set; }
        public List<RequestField> Fields { get; set; }

        public FirefoxRequest()
        {
            Fields = new List<RequestField>();
        }

        /// <summary>
        /// A form field of the page; Include marks the ones to store when saving.
        /// </summary>
        public class RequestField
        {
            public string Name { get; set; }
            public string Value { get; set; }
            public bool Include { get; set; }
        }
    }
}
