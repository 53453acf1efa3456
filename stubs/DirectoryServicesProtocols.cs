// Stand-in for System.DirectoryServices.Protocols: Mono's LdapConnection throws NotImplementedException.
// Only the members that the add-in calls, handed on to Mono's own LDAP client, Novell.Directory.Ldap.
using System.Collections.Generic;
using System.Net;
using Ldap = Novell.Directory.Ldap;

namespace System.DirectoryServices.Protocols
{
    public enum AuthType
    {
        Anonymous = 0,
        Basic = 1
    }

    public enum SearchScope
    {
        Base = 0,
        OneLevel = 1,
        Subtree = 2
    }

    public class LdapException : Exception
    {
        public LdapException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }

    public class DirectoryOperationException : Exception
    {
        public DirectoryOperationException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }

    public class LdapDirectoryIdentifier
    {
        public LdapDirectoryIdentifier(string server, int portNumber)
        {
            this.Server = server;
            this.PortNumber = portNumber;
        }

        public string Server { get; private set; }

        public int PortNumber { get; private set; }
    }

    public class LdapSessionOptions
    {
        public int ProtocolVersion { get; set; } = 3;
    }

    public class SearchRequest
    {
        public SearchRequest(string distinguishedName, string ldapFilter, SearchScope searchScope, params string[] attributeList)
        {
            this.DistinguishedName = distinguishedName;
            this.Filter = ldapFilter;
            this.Scope = searchScope;
            this.Attributes = attributeList;
        }

        public string DistinguishedName { get; private set; }

        public string Filter { get; private set; }

        public SearchScope Scope { get; private set; }

        public string[] Attributes { get; private set; }
    }

    public class SearchResultEntry
    {
        internal SearchResultEntry(string distinguishedName)
        {
            this.DistinguishedName = distinguishedName;
        }

        public string DistinguishedName { get; private set; }
    }

    public class SearchResponse
    {
        public List<SearchResultEntry> Entries { get; } = new List<SearchResultEntry>();
    }

    public class LdapConnection
    {
        private readonly LdapDirectoryIdentifier identifier;
        private readonly Ldap.LdapConnection connection = new Ldap.LdapConnection();

        public LdapConnection(LdapDirectoryIdentifier identifier)
        {
            this.identifier = identifier;
            // Novell's finalizer can throw in Connection.shutdown and end the process; the add-in never
            // disposes its connection, so it stays open until the process ends.
            GC.SuppressFinalize(this.connection);
        }

        public LdapSessionOptions SessionOptions { get; } = new LdapSessionOptions();

        public AuthType AuthType { get; set; }

        public void Bind()
        {
            this.Bind(null);
        }

        public void Bind(NetworkCredential credential)
        {
            try
            {
                if (!this.connection.Connected)
                {
                    this.connection.Connect(this.identifier.Server, this.identifier.PortNumber);
                }
                if (this.AuthType == AuthType.Basic)
                {
                    this.connection.Bind(this.SessionOptions.ProtocolVersion, credential.UserName, credential.Password);
                }
                else
                {
                    this.connection.Bind(this.SessionOptions.ProtocolVersion, null, (string)null);
                }
            }
            catch (Ldap.LdapException e)
            {
                throw new LdapException(e.Message, e);
            }
        }

        /// <summary>
        /// The real LdapConnection binds by itself when a request comes before Bind. This stub
        /// neither connects nor binds here, so Bind must have been called first.
        /// </summary>
        public SearchResponse SendRequest(SearchRequest request)
        {
            try
            {
                SearchResponse response = new SearchResponse();
                Ldap.LdapSearchResults results = this.connection.Search(request.DistinguishedName, (int)request.Scope,
                    request.Filter, request.Attributes, false);
                while (results.hasMore())
                {
                    // Only each entry's DN is kept. The requested attributes are dropped, while
                    // the real SearchResultEntry carries them in Attributes.
                    response.Entries.Add(new SearchResultEntry(results.next().DN));
                }
                return response;
            }
            catch (Ldap.LdapException e)
            {
                throw new DirectoryOperationException(e.Message, e);
            }
        }
    }
}
