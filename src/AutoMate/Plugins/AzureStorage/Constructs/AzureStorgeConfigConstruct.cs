/*
 * Holds the connection settings for a storage account: account name, access key, protocol, the
 * blob, queue and table endpoints, a timeout and an optional proxy. Every property is a plain
 * read-write wrapper over its own field, with no validation or defaults beyond the language's, so
 * strings and Proxy start null and Timeout starts at 0.
 */
using System;
using AutoMate.Plugins.Azure.Actions;
using AutoMate.Plugins.Azure.Constructs;

namespace Automate.Plugins.AzureStorage.Constructs
{
    public class AzureStorgeConfigConstruct : IDisposable
    {
        string _AccessKeyID;

        public string AccessKeyID
        {
            get { return _AccessKeyID; }
            set { _AccessKeyID = value; }
        }

        string _AccountName;

        public string AccountName
        {
            get { return _AccountName; }
            set { _AccountName = value; }
        }

        HttpProtocol _Protocol;

        public HttpProtocol Protocol
        {
            get { return _Protocol; }
            set { _Protocol = value; }
        }

        string _BlobEndpoint;

        public string BlobEndpoint
        {
            get { return _BlobEndpoint; }
            set { _BlobEndpoint = value; }
        }

        string _QueueEndpoint;

        public string QueueEndpoint
        {
            get { return _QueueEndpoint; }
            set { _QueueEndpoint = value; }
        }

        string _TableEndpoint;

        public string TableEndpoint
        {
            get { return _TableEndpoint; }
            set { _TableEndpoint = value; }
        }

        int _Timeout;

        public int Timeout
        {
            get { return _Timeout; }
            set { _Timeout = value; }
        }

        /// <summary>
        /// Stays null until a ProxyConstruct is assigned.
        /// </summary>
        ProxyConstruct _Proxy;

        public ProxyConstruct Proxy
        {
            get { return _Proxy; }
            set { _Proxy = value; }
        }

        /// <summary>
        /// The body is empty, so disposing releases nothing and leaves every setting as it was.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
