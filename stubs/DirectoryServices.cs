// Stand-in for System.DirectoryServices: Mono's own closes its LDAP connections when they are collected, and on this
// machine (Mono 6.8, arm64) closing a Novell connection while its reader thread waits now and then ends the process.
// Only the members that the add-in calls, handed on to Mono's Novell.Directory.Ldap; one connection per server and
// user is kept open for the life of the process.
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Ldap = Novell.Directory.Ldap;

namespace System.DirectoryServices
{
    public enum AuthenticationTypes
    {
        None = 0,
        Secure = 1
    }

    public enum SearchScope
    {
        Base = 0,
        OneLevel = 1,
        Subtree = 2
    }

    public class DirectoryEntry
    {
        public DirectoryEntry(string path, string username, string password)
        {
            this.Path = path;
            this.Username = username;
            this.Password = password;
        }

        public string Path { get; private set; }

        public string Username { get; private set; }

        public string Password { get; private set; }

        // Every bind here is a simple bind with the user name and password.
        public AuthenticationTypes AuthenticationType { get; set; } = AuthenticationTypes.Secure;
    }

    public class ResultPropertyCollection
    {
        private readonly Dictionary<string, List<object>> values = new Dictionary<string, List<object>>();

        public ICollection PropertyNames
        {
            get { return this.values.Keys; }
        }

        public List<object> this[string name]
        {
            get
            {
                List<object> found;
                return this.values.TryGetValue(name.ToLowerInvariant(), out found) ? found : new List<object>();
            }
        }

        internal void Add(string name, IEnumerable<string> values)
        {
            this.values[name.ToLowerInvariant()] = values.Cast<object>().ToList();
        }
    }

    public class SearchResult
    {
        internal SearchResult(string path)
        {
            this.Path = path;
        }

        public string Path { get; private set; }

        public ResultPropertyCollection Properties { get; } = new ResultPropertyCollection();
    }

    public class SearchResultCollection : List<SearchResult>
    {
    }

    public class DirectorySearcher
    {
        private static readonly Dictionary<string, Ldap.LdapConnection> connections = new Dictionary<string, Ldap.LdapConnection>();
        private readonly DirectoryEntry searchRoot;

        public DirectorySearcher(DirectoryEntry searchRoot)
        {
            this.searchRoot = searchRoot;
        }

        public string Filter { get; set; } = "(objectClass=*)";

        public SearchScope SearchScope { get; set; } = SearchScope.Subtree;

        public StringCollection PropertiesToLoad { get; } = new StringCollection();

        public SearchResult FindOne()
        {
            return this.FindAll().FirstOrDefault();
        }

        // The path is LDAP://host:port/base DN.
        public SearchResultCollection FindAll()
        {
            string path = this.searchRoot.Path.Substring("LDAP://".Length);
            string server = path.Split('/')[0];
            string baseDn = path.Substring(server.Length).TrimStart('/');
            string[] attributes = this.PropertiesToLoad.Count == 0 ? null : this.PropertiesToLoad.Cast<string>().ToArray();
            SearchResultCollection results = new SearchResultCollection();
            // Every search in the process runs under this one lock, so searches from several
            // threads wait for each other, which the real DirectorySearcher does not require. All
            // results are read before FindAll returns.
            lock (connections)
            {
                Ldap.LdapSearchResults found = Connect(server, this.searchRoot).Search(baseDn, (int)this.SearchScope, this.Filter, attributes, false);
                while (found.hasMore())
                {
                    Ldap.LdapEntry entry = found.next();
                    SearchResult result = new SearchResult("LDAP://" + server + "/" + entry.DN);
                    foreach (Ldap.LdapAttribute attribute in entry.getAttributeSet())
                    {
                        result.Properties.Add(attribute.Name, attribute.StringValueArray);
                    }
                    results.Add(result);
                }
            }
            return results;
        }

        private static Ldap.LdapConnection Connect(string server, DirectoryEntry entry)
        {
            string key = server + "/" + entry.Username + "/" + entry.Password;
            Ldap.LdapConnection connection;
            if (!connections.TryGetValue(key, out connection) || !connection.Connected)
            {
                connection = new Ldap.LdapConnection();
                GC.SuppressFinalize(connection);
                string[] hostAndPort = server.Split(':');
                connection.Connect(hostAndPort[0], hostAndPort.Length > 1 ? int.Parse(hostAndPort[1]) : 389);
                connection.Bind(3, entry.Username, entry.Password);
                connections[key] = connection;
            }
            return connection;
        }
    }
}
