// Stand-in for the old storage client's account and credentials, handing on to WindowsAzure.Storage 9.3.3.
using System;
using System.Net;
using Microsoft.WindowsAzure.Storage.Auth.Protocol;
using Microsoft.WindowsAzure.Storage.Core.Auth;
using Microsoft.WindowsAzure.StorageClient;
using Real = Microsoft.WindowsAzure.Storage;

namespace Microsoft.WindowsAzure
{
    public class StorageCredentials
    {
        internal StorageCredentials(Real.Auth.StorageCredentials inner)
        {
            Inner = inner;
        }

        internal Real.Auth.StorageCredentials Inner { get; private set; }

        /// <summary>An account key leaves the address as it is.</summary>
        public string TransformUri(string resourceUri)
        {
            return Inner.TransformUri(new Uri(resourceUri)).ToString();
        }

        /// <summary>Signs a fully built request with the account key (Shared Key).</summary>
        public void SignRequest(HttpWebRequest request)
        {
            new SharedKeyAuthenticationHandler(SharedKeyCanonicalizer.Instance, Inner, Inner.AccountName).SignRequest(request, null);
        }
    }

    public class StorageCredentialsAccountAndKey : StorageCredentials
    {
        public StorageCredentialsAccountAndKey(string accountName, string key)
            : base(new Real.Auth.StorageCredentials(accountName, key))
        {
        }
    }

    public class CloudStorageAccount
    {
        private readonly Real.CloudStorageAccount inner;
        private readonly StorageCredentials credentials;

        public CloudStorageAccount(StorageCredentials credentials, Uri blobEndpoint, Uri queueEndpoint, Uri tableEndpoint)
        {
            this.credentials = credentials;
            inner = new Real.CloudStorageAccount(credentials.Inner, blobEndpoint, queueEndpoint, tableEndpoint, null);
        }

        public CloudStorageAccount(StorageCredentials credentials, bool useHttps)
        {
            this.credentials = credentials;
            inner = new Real.CloudStorageAccount(credentials.Inner, useHttps);
        }

        public CloudBlobClient CreateCloudBlobClient()
        {
            return new CloudBlobClient(inner.CreateCloudBlobClient(), credentials);
        }
    }
}
