/*
 * Parses a URL pattern that may contain "*" wildcards into its parts with a regular expression,
 * then tests real URLs against it by scheme, host and path. The constructor maps the match groups
 * to named dictionary entries, storing "*" for groups that took no part and skipping empty ones;
 * each property falls back to an empty string when its key is absent. Matches decodes the
 * candidate's path and query and runs WildcardMatches on the protocol, host and path. PathMatches
 * adjusts the comparison for file URLs and for root or wildcard directories. ToString and
 * GetAuthority rebuild text from the parsed parts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using Galrador;



namespace PrideZa.Core
{
    public class WildcardUrl
    {
        public string Protocol { get; set; }
        public string User { get; set; }
        public string Password { get; set; }
        public string Host { get; set; }
        public string DirectoryName { get; set; }
        public string FileName { get; set; }
        public string Query { get; set; }
        public string Anchor { get; set; }

        /// <summary>
        /// The ":password" part is dropped when Password is "*"; if User is also "*" the result is
        /// "*", which GetAuthority and ToString treat as having no user info.
        /// </summary>
        public string UserInfo { get { return User + (Password == "*" ? string.Empty : ":" + Password); } }
        public string Path { get { return DirectoryName + FileName; } }

        private int Port { get; set; }

        public WildcardUrl(string url) {
            var dictionary = new Dictionary<string, string>(14);
            // These names line up by index with the regex groups, with group 0, the whole match,
            // stored as "source".
            string[] fields = { "source", "protocol", "authority", "userInfo", "user", "password", "host", "port", "relative", "path", "directoryname", "filename", "query", "anchor" };

            Regex regExp = new Regex("^(?:(?![^:@]+:[^:@/]*@)([^:/?#.]+):)?(?://)?((?:(([^:@]*):?([^:@]*))?@)?([^:/?#]*)(?::(\\d*))?)(((/(?:[^?#](?![^?#/]*\\.[^?#/.]+(?:[?#]|$)))*/?)?([^?#/]*))(?:\\?([^#]*))?(?:#(.*))?)");         

            // If the match fails, the dictionary stays empty, so every property becomes an empty
            // string and Port becomes -1.
            var m = regExp.Match(url);
            if (m.Success) {                
                for (int i = 0; i < fields.Length; i++) {
                    System.Text.RegularExpressions.Group group = m.Groups[i];
                    
                    if (group.Success)
                    {                        
                        string value = group.Value;
                        // Empty captures are skipped, so that part ends up as an empty string
                        // through the fallbacks below rather than as "*".
                        if (!string.IsNullOrEmpty(value) && value.Length > 0) {
                            dictionary.Add(fields[i], group.Value);
                        }
                    } else {
                        // A group that took no part in the match becomes "*", which
                        // WildcardMatches accepts against any value.
                        dictionary.Add(fields[i], "*");
                    }
                }
            }

            string protocolValue;
            // An empty-string part only matches an equally empty value, because WildcardMatches
            // needs a non-empty pattern for every wildcard case.
            Protocol = dictionary.TryGetValue("protocol", out protocolValue) ? protocolValue : string.Empty;

            string userValue;
            User = dictionary.TryGetValue("user", out userValue) ? userValue : string.Empty;

            string passwordValue;
            Password = dictionary.TryGetValue("password", out passwordValue) ? passwordValue : string.Empty;

            string hostValue;
            Host = dictionary.TryGetValue("host", out hostValue) ? hostValue : string.Empty;

            string directoryNameValue;
            DirectoryName = dictionary.TryGetValue("directoryname", out directoryNameValue) ? directoryNameValue : string.Empty;

            string fileNameValue;
            FileName = dictionary.TryGetValue("filename", out fileNameValue) ? fileNameValue : string.Empty;

            string queryValue;
            Query = dictionary.TryGetValue("query", out queryValue) ? queryValue : string.Empty;

            string anchorValue;
            Anchor = dictionary.TryGetValue("anchor", out anchorValue) ? anchorValue : string.Empty;

            int portOut = -1;
            string portValue;
            // Port is -1 when the key is absent, is "*", or is not an integer.
            Port = dictionary.TryGetValue("port", out portValue) && portValue != "*" && int.TryParse(portValue, out portOut) ? portOut : -1;
        }

        public string GetAuthority()
        {
            var authority = new StringBuilder();
            if (UserInfo != "*")
            {
                authority.Append(UserInfo).Append("@");
            }
            // Port is written as it stands, so a pattern without a port yields, for example,
            // "example.com:-1".
            authority.AppendFormat("{0}:{1}", Host, Port);
            return authority.ToString();
        }

        public bool Matches(string url)
        {
            return Matches(new Uri(url));
        }

        public bool Matches(Uri url) {
            bool isMatch = false;
            // Percent-escapes are decoded before comparison, so patterns are checked against
            // readable text.
            string unencodedPath = StringParser.ExtractLeft("?", HttpUtility.UrlDecode(url.PathAndQuery));

            // All three parts must match; the pattern's query, anchor, user info and port play no
            // part.
            if (WildcardMatches(Protocol, url.Scheme) && WildcardMatches(Host, url.Host) && PathMatches(unencodedPath)) {
                isMatch = true;
            }

            return isMatch;
        }

        private bool PathMatches(string path)
        {
            bool pathMatches = false;
            // For file URLs the first character of Path is dropped, so "/dir/a.txt" is compared as
            // "dir/a.txt".
            string filePath = Path.Length > 1 && Protocol == "file" ? Path.Substring(1) : Path;

            // With a root or wildcard directory, the candidate also loses its first character. For
            // example, Path "/index.html" is compared against "index.html" and matches through the
            // suffix rule.
            if (DirectoryName == "/" || DirectoryName == "*")
            {
                if(WildcardMatches(filePath, path.Substring(1))) {
                    pathMatches = true;
                }
            }
            else if (WildcardMatches(filePath, path))
            {
                pathMatches = true;
            }
            return pathMatches;
        }

        /// <summary>
        /// Case-insensitive equality is tested first. Otherwise a pattern starting with "*" or "/"
        /// matches by itself alone, by containment when it also ends in "*", or by suffix. Any
        /// other pattern ending in "*" matches by prefix.
        /// </summary>
        private static bool WildcardMatches(string pattern, string stringToMatch) {
            bool matches = false;
            if (pattern.Equals(stringToMatch, StringComparison.InvariantCultureIgnoreCase))
            {
                // file://example.com/x?y#z
                // file://*@*:*/
                matches = true;
            }
            else if (pattern.Length > 0)
            {
                // The pattern pieces are lower-cased below, so the value is too.
                stringToMatch = stringToMatch.ToLowerInvariant();
                // A leading "/" counts the same as "*", so pattern "/foo" matches "barfoo" because
                // that value ends with "foo".
                if(pattern[0] == '*' || pattern[0] == '/') {
                    // A lone "*" or "/" accepts any value.
                    if(pattern.Length == 1)
                    {
                        matches = true;
                    }                 
                    else if (pattern[pattern.Length-1] == '*' && pattern.Length >= 2 && stringToMatch.Contains(pattern.Substring(1, pattern.Length-2).ToLowerInvariant())) // A pattern of "/*" or "**" leaves nothing to find, so it matches any value
                    {
                        // file://*.example.com/
                        //        examplefoo.com
                        matches = true;
                    }
                    else if (pattern.Length > 1 && stringToMatch.EndsWith(pattern.Substring(1).ToLowerInvariant())) {
                        // file://*.example.com/
                        //             bar.example.com
                        matches = true;
                    }
                }
                else if(pattern[pattern.Length - 1] == '*' && stringToMatch.StartsWith(pattern.Substring(0, pattern.Length - 1).ToLowerInvariant())) {
                    // file://example.com/foo/*

                    matches = true;
                }
            }
            
            return matches;
        }

        public override string ToString()
        {
            // The Port field is included only when not -1; user info, directory, query and anchor are omitted when they were "*".
            return Protocol + "://" + (UserInfo == "*" ? string.Empty : UserInfo + "@") + Host + (Port == -1 ? "" : ":" + Port) + (DirectoryName == "*" ? FileName : Path) + (Query == "*" ? string.Empty : "?" + Query) + (Anchor == "*" ? string.Empty : "#" + Anchor);
        }
    }
}
