/*
 * Plain holder of the settings a NetworkDatabase needs to reach its server, including a table
 * prefix.
 */
namespace PrideZa.DAL
{
    public class NetworkDbCredentials
    {
        public string Hostname { get; set; }
        public int Port { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public string DatabaseName { get; set; }
        public string TablePrefix { get; set; }

        /// <summary>
        /// Leaves every string null and Port at 0 until the properties are set.
        /// </summary>
        public NetworkDbCredentials()
        {
            
        }
        
        public NetworkDbCredentials(string hostname, int port, string username, string password, string databasename, string tablePrefix)
        {
            Hostname = hostname;
            Port = port;
            Username = username;
            Password = password;
            DatabaseName = databasename;
            TablePrefix = tablePrefix;
        }
    }
}
