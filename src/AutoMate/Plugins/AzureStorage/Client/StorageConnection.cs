using System;
using System.Net;
using Automate.Plugins.AzureStorage.Constructs;
using AutoMate.Plugins.Azure.Actions;
using AutoMate.Plugins.Azure.Constructs;
using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Auth;

namespace Automate.Plugins.AzureStorage.Client
{
    /// <summary>
    /// The account the queue and table clients connect to, with BlobClient's handling of
    /// endpoints, protocol, timeout and proxy.
    /// </summary>
    internal static class StorageConnection
    {
        public static CloudStorageAccount CreateAccount(AzureStorgeConfigConstruct config)
        {
            StorageCredentials credentials = new StorageCredentials(config.AccountName, config.AccessKeyID);
            Boolean useHttps = (config.Protocol == HttpProtocol.Http) ? false : true;
            CloudStorageAccount cloudStorageAccount;
            if (!string.IsNullOrEmpty(config.BlobEndpoint) || !string.IsNullOrEmpty(config.QueueEndpoint) || !string.IsNullOrEmpty(config.TableEndpoint))
                cloudStorageAccount = new CloudStorageAccount(credentials, new Uri(config.BlobEndpoint), new Uri(config.QueueEndpoint), new Uri(config.TableEndpoint), null);
            else
                cloudStorageAccount = new CloudStorageAccount(credentials, useHttps);

            ProxyConstruct proxyConstruct = config.Proxy;
            if (proxyConstruct.Type == ProxyType.Http)
            {
                WebProxy proxy = new WebProxy(proxyConstruct.Server, proxyConstruct.Port);
                if (!string.IsNullOrEmpty(proxyConstruct.Username) && !string.IsNullOrEmpty(proxyConstruct.Password))
                {
                    proxy.Credentials = new NetworkCredential(proxyConstruct.Username, proxyConstruct.Password);
                }
                WebRequest.DefaultWebProxy = proxy;
            }
            return cloudStorageAccount;
        }

        /// <summary>
        /// The timeout in seconds, for the server and for the client's wait; zero, a negative
        /// value or the default 90 leaves the client's own.
        /// </summary>
        public static void SetTimeout(IRequestOptions options, AzureStorgeConfigConstruct config)
        {
            if (config.Timeout > 0 && config.Timeout != 90)
            {
                options.ServerTimeout = new TimeSpan(0, 0, config.Timeout);
                options.MaximumExecutionTime = options.ServerTimeout;
            }
        }
    }
}
