// Stand-in for the old storage client's blob service classes, handing each call on to
// WindowsAzure.Storage 9.3.3 and its service errors on as StorageClientException.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Real = Microsoft.WindowsAzure.Storage.Blob;

namespace Microsoft.WindowsAzure.StorageClient
{
    public interface IListBlobItem
    {
    }

    public class CloudBlobClient
    {
        private readonly Real.CloudBlobClient inner;

        internal CloudBlobClient(Real.CloudBlobClient inner, StorageCredentials credentials)
        {
            this.inner = inner;
            Credentials = credentials;
        }

        public StorageCredentials Credentials { get; private set; }

        /// <summary>Both the server timeout and the client's wait for a request.</summary>
        public TimeSpan Timeout
        {
            // Write-only in this stub, unlike the old library's CloudBlobClient.Timeout, which can
            // also be read back.
            set
            {
                inner.DefaultRequestOptions.ServerTimeout = value;
                inner.DefaultRequestOptions.MaximumExecutionTime = value;
            }
        }

        public CloudBlobContainer GetContainerReference(string containerName)
        {
            return new CloudBlobContainer(inner.GetContainerReference(containerName), this);
        }

        public ResultSegment<CloudBlobContainer> ListContainersSegmented(string prefix, ContainerListingDetails detailsIncluded, int maxResults, ResultContinuation continuationToken)
        {
            var details = detailsIncluded == ContainerListingDetails.None ? Real.ContainerListingDetails.None : Real.ContainerListingDetails.Metadata;
            var segment = Service.Call(() => inner.ListContainersSegmented(prefix, details, maxResults, continuationToken == null ? null : continuationToken.Token));
            return new ResultSegment<CloudBlobContainer>(
                segment.Results.Select(c => new CloudBlobContainer(c, this)).ToList(),
                segment.ContinuationToken,
                next => ListContainersSegmented(prefix, detailsIncluded, maxResults, next));
        }

        /// <summary>The prefix is "container/blob-name-prefix".</summary>
        public ResultSegment<IListBlobItem> ListBlobsWithPrefixSegmented(string prefix, int maxResults, ResultContinuation continuationToken, BlobRequestOptions options)
        {
            var segment = Service.Call(() => inner.ListBlobsSegmented(prefix, options.UseFlatBlobListing, (Real.BlobListingDetails)(int)options.BlobListingDetails,
                maxResults, continuationToken == null ? null : continuationToken.Token, null, null));
            return new ResultSegment<IListBlobItem>(
                segment.Results.Select(item => Wrap(item)).ToList(),
                segment.ContinuationToken,
                next => ListBlobsWithPrefixSegmented(prefix, maxResults, next, options));
        }

        private IListBlobItem Wrap(Real.IListBlobItem item)
        {
            var blob = item as Real.CloudBlob;
            if (blob != null) return new CloudBlob(blob, this);
            return new CloudBlobDirectory((Real.CloudBlobDirectory)item);
        }
    }

    public class BlobContainerProperties
    {
        internal BlobContainerProperties(Real.BlobContainerProperties inner)
        {
            ETag = inner.ETag;
            LastModifiedUtc = inner.LastModified.HasValue ? inner.LastModified.Value.UtcDateTime : DateTime.MinValue;
        }

        public string ETag { get; private set; }
        public DateTime LastModifiedUtc { get; private set; }
    }

    public class CloudBlobContainer
    {
        private readonly Real.CloudBlobContainer inner;
        private readonly CloudBlobClient client;

        internal CloudBlobContainer(Real.CloudBlobContainer inner, CloudBlobClient client)
        {
            this.inner = inner;
            this.client = client;
            Metadata = Copy(inner.Metadata);
        }

        public string Name { get { return inner.Name; } }
        public Uri Uri { get { return inner.Uri; } }
        public BlobContainerProperties Properties { get { return new BlobContainerProperties(inner.Properties); } }
        public NameValueCollection Metadata { get; private set; }

        public void FetchAttributes()
        {
            Service.Call(() => inner.FetchAttributes());
            Metadata = Copy(inner.Metadata);
        }

        public void Create()
        {
            Service.Call(() => inner.Create());
        }

        public void Delete()
        {
            Service.Call(() => inner.Delete());
        }

        public void SetMetadata()
        {
            inner.Metadata.Clear();
            foreach (string key in Metadata.Keys) inner.Metadata[key] = Metadata[key];
            Service.Call(() => inner.SetMetadata());
        }

        public void SetPermissions(BlobContainerPermissions permissions)
        {
            var real = new Real.BlobContainerPermissions { PublicAccess = (Real.BlobContainerPublicAccessType)(int)permissions.PublicAccess };
            foreach (var policy in permissions.SharedAccessPolicies)
                real.SharedAccessPolicies.Add(policy.Key, policy.Value.ToReal());
            Service.Call(() => inner.SetPermissions(real));
        }

        public BlobContainerPermissions GetPermissions()
        {
            var real = Service.Call(() => inner.GetPermissions());
            var permissions = new BlobContainerPermissions { PublicAccess = (BlobContainerPublicAccessType)(int)real.PublicAccess };
            foreach (var policy in real.SharedAccessPolicies)
                permissions.SharedAccessPolicies.Add(policy.Key, SharedAccessPolicy.FromReal(policy.Value));
            return permissions;
        }

        public CloudBlob GetBlobReference(string blobAddressUri)
        {
            return new CloudBlob(inner.GetBlobReference(blobAddressUri), client);
        }

        public CloudBlockBlob GetBlockBlobReference(string blobAddressUri)
        {
            return new CloudBlockBlob(inner.GetBlockBlobReference(blobAddressUri), client);
        }

        public string GetSharedAccessSignature(SharedAccessPolicy policy)
        {
            return inner.GetSharedAccessSignature(policy.ToReal());
        }

        public string GetSharedAccessSignature(SharedAccessPolicy policy, string groupPolicyIdentifier)
        {
            return inner.GetSharedAccessSignature(policy.ToReal(), groupPolicyIdentifier);
        }

        internal static NameValueCollection Copy(IDictionary<string, string> metadata)
        {
            var copy = new NameValueCollection();
            foreach (var pair in metadata) copy.Add(pair.Key, pair.Value);
            return copy;
        }
    }

    public class CloudBlobDirectory : IListBlobItem
    {
        private readonly Real.CloudBlobDirectory inner;

        internal CloudBlobDirectory(Real.CloudBlobDirectory inner)
        {
            this.inner = inner;
        }

        /// <summary>A directory's address ends with its delimiter, the container's root included.</summary>
        public Uri Uri { get { return inner.Uri.ToString().EndsWith("/") ? inner.Uri : new Uri(inner.Uri + "/"); } }

        public CloudBlobDirectory Parent
        {
            get { return inner.Parent == null ? null : new CloudBlobDirectory(inner.Parent); }
        }
    }

    public class CloudBlob : IListBlobItem
    {
        internal CloudBlob(Real.CloudBlob inner, CloudBlobClient client)
        {
            Inner = inner;
            ServiceClient = client;
            Metadata = CloudBlobContainer.Copy(inner.Metadata);
        }

        internal Real.CloudBlob Inner { get; private set; }

        public CloudBlobClient ServiceClient { get; private set; }
        public Uri Uri { get { return Inner.Uri; } }
        public BlobProperties Properties { get { return new BlobProperties(Inner.Properties); } }
        public NameValueCollection Metadata { get; private set; }

        public DateTime? SnapshotTime
        {
            get { return Inner.SnapshotTime.HasValue ? Inner.SnapshotTime.Value.UtcDateTime : (DateTime?)null; }
        }

        public CloudBlobDirectory Parent
        {
            get { return Inner.Parent == null ? null : new CloudBlobDirectory(Inner.Parent); }
        }

        /// <summary>Uploads create block blobs, as the old library did.</summary>
        private Real.CloudBlockBlob Block
        {
            get { return Inner as Real.CloudBlockBlob ?? Inner.Container.GetBlockBlobReference(Inner.Name); }
        }

        public void FetchAttributes()
        {
            Service.Call(() => Inner.FetchAttributes());
            Metadata = CloudBlobContainer.Copy(Inner.Metadata);
        }

        public void SetMetadata()
        {
            Inner.Metadata.Clear();
            foreach (string key in Metadata.Keys) Inner.Metadata[key] = Metadata[key];
            Service.Call(() => Inner.SetMetadata());
        }

        public void SetProperties()
        {
            Service.Call(() => Inner.SetProperties());
        }

        public void DownloadToFile(string fileName)
        {
            Service.Call(() => Inner.DownloadToFile(fileName, FileMode.Create));
        }

        public string DownloadText()
        {
            using (var stream = new MemoryStream())
            {
                Service.Call(() => Inner.DownloadToStream(stream));
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        public void UploadFile(string fileName)
        {
            Service.Call(() => Block.UploadFromFile(fileName));
        }

        public void UploadText(string content)
        {
            Service.Call(() => Block.UploadText(content));
        }

        public void Delete(BlobRequestOptions options)
        {
            Service.Call(() => Inner.Delete((Real.DeleteSnapshotsOption)(int)options.DeleteSnapshotsOption));
        }

        /// <summary>Copies within the account and waits until the service has finished.</summary>
        public void CopyFromBlob(CloudBlob source)
        {
            Service.Call(() =>
            {
                Inner.StartCopy(source.Uri);
                Inner.FetchAttributes();
                while (Inner.CopyState != null && Inner.CopyState.Status == Real.CopyStatus.Pending)
                {
                    Thread.Sleep(100);
                    Inner.FetchAttributes();
                }
            });
        }

        public CloudBlob CreateSnapshot()
        {
            return new CloudBlob(Service.Call(() => Inner.Snapshot()), ServiceClient);
        }

        public string GetSharedAccessSignature(SharedAccessPolicy policy)
        {
            return Inner.GetSharedAccessSignature(policy.ToReal());
        }

        public string GetSharedAccessSignature(SharedAccessPolicy policy, string groupPolicyIdentifier)
        {
            return Inner.GetSharedAccessSignature(policy.ToReal(), groupPolicyIdentifier);
        }
    }

    /// <summary>The blob's properties as the reference holds them; the content fields are settable.</summary>
    public class BlobProperties
    {
        private readonly Real.BlobProperties inner;

        internal BlobProperties(Real.BlobProperties inner)
        {
            this.inner = inner;
        }

        public string ETag { get { return inner.ETag; } }
        public DateTime LastModifiedUtc { get { return inner.LastModified.HasValue ? inner.LastModified.Value.UtcDateTime : DateTime.MinValue; } }
        public long Length { get { return inner.Length; } }
        public Real.LeaseStatus LeaseStatus { get { return inner.LeaseStatus; } }
        public Real.BlobType BlobType { get { return inner.BlobType; } }
        public string CacheControl { get { return inner.CacheControl; } set { inner.CacheControl = value; } }
        public string ContentEncoding { get { return inner.ContentEncoding; } set { inner.ContentEncoding = value; } }
        public string ContentLanguage { get { return inner.ContentLanguage; } set { inner.ContentLanguage = value; } }
        public string ContentMD5 { get { return inner.ContentMD5; } set { inner.ContentMD5 = value; } }
        public string ContentType { get { return inner.ContentType; } set { inner.ContentType = value; } }
    }

    public class ListBlockItem
    {
        public string Name { get; internal set; }
    }

    public class CloudBlockBlob : CloudBlob
    {
        private readonly Real.CloudBlockBlob block;

        internal CloudBlockBlob(Real.CloudBlockBlob inner, CloudBlobClient client) : base(inner, client)
        {
            block = inner;
        }

        public void PutBlock(string blockId, Stream blockData, string contentMD5)
        {
            Service.Call(() => block.PutBlock(blockId, blockData, contentMD5));
        }

        /// <summary>The committed blocks, in blob order.</summary>
        public IEnumerable<ListBlockItem> DownloadBlockList()
        {
            return Service.Call(() => block.DownloadBlockList(Real.BlockListingFilter.Committed))
                .Select(item => new ListBlockItem { Name = item.Name }).ToList();
        }

        public void PutBlockList(IEnumerable<string> blockList)
        {
            Service.Call(() => block.PutBlockList(blockList));
        }
    }
}
