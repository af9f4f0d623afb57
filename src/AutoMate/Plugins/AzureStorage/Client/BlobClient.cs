/*
 * Wraps the Azure storage client library so plugin actions can manage blob containers, blobs,
 * leases and block uploads through plain strings and DataSet values. ConnectToAzureStorage must
 * run first, because it builds the CloudBlobClient kept in blobClient. Most other public methods
 * resolve a container or blob reference from that client and make one or more service calls. The
 * listing methods page through results ten items at a time and turn each container or blob into a
 * DataSet row through the two private row writers. Lease calls skip the high-level client and send
 * signed raw protocol requests, while the block methods let a caller upload pieces by index and
 * commit them later.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Net;
using System.Text;
using System.IO;
using AutoMate.Plugins;
using Automate.Plugins.AzureStorage.Constructs;
using AutoMate.Plugins.Azure.Actions;
using AutoMate.Plugins.Azure.Constructs;
using Microsoft.WindowsAzure;
using Microsoft.WindowsAzure.StorageClient;
using Microsoft.WindowsAzure.StorageClient.Protocol;
using AutoMate.Plugins.Types;
using System.Linq;

namespace Automate.Plugins.AzureStorage.Client
{
    /// <summary>
    /// One instance holds one connection. The client created by ConnectToAzureStorage is reused by
    /// the container and blob methods, and calling ConnectToAzureStorage again replaces it.
    /// </summary>
    public class BlobClient
    {
        /// <summary>
        /// Page size for each segmented listing request. ListContainers and ListBlobs fetch at most
        /// ten items per round trip and keep asking until no continuation remains.
        /// </summary>
        private int PageLimit = 10;
        /// <summary>
        /// Stays null until ConnectToAzureStorage runs, so any method that uses it before then
        /// fails with a NullReferenceException.
        /// </summary>
        private CloudBlobClient blobClient;
        /// <summary>
        /// Builds the account from the config's name and key, then creates the blob client and
        /// applies the optional timeout and proxy. The default-endpoint constructor is used only
        /// when all three endpoint strings are empty.
        /// </summary>
        public void ConnectToAzureStorage(AzureStorgeConfigConstruct config)
        {
            StorageCredentialsAccountAndKey credentialsAccountAndKey = new StorageCredentialsAccountAndKey(config.AccountName, config.AccessKeyID);

            // Any protocol value other than Http selects HTTPS.
            Boolean useHttps = (config.Protocol == HttpProtocol.Http) ? false : true;
            CloudStorageAccount cloudStorageAccount;
            // When at least one endpoint is set, all three strings are parsed into Uri objects and
            // given to the account, and useHttps plays no part on this path.
            if (!string.IsNullOrEmpty(config.BlobEndpoint) || !string.IsNullOrEmpty(config.QueueEndpoint) || !string.IsNullOrEmpty(config.TableEndpoint))
                cloudStorageAccount = new CloudStorageAccount(credentialsAccountAndKey, new Uri(config.BlobEndpoint), new Uri(config.QueueEndpoint), new Uri(config.TableEndpoint));
            else
                cloudStorageAccount = new CloudStorageAccount(credentialsAccountAndKey, useHttps);

            blobClient = cloudStorageAccount.CreateCloudBlobClient();
            // Timeout is in whole seconds, so a value of 30 becomes TimeSpan(0,0,30). Zero,
            // negative values and exactly 90 leave the client's timeout as the library set it.
            if (config.Timeout > 0 && config.Timeout != 90)
            {
                blobClient.Timeout = new TimeSpan(0,0,config.Timeout);
            }
            ProxyConstruct proxyConstruct = config.Proxy;
            // Only the Http proxy type is applied; for any other type the process keeps the
            // default proxy it already has.
            if (proxyConstruct.Type == ProxyType.Http) //Only handle Basic Proxy Setting
            {
                WebProxy proxy = new WebProxy(proxyConstruct.Server, proxyConstruct.Port);
                // Credentials are attached only when both user name and password are non-empty;
                // otherwise the proxy is used without authentication.
                if (!string.IsNullOrEmpty(proxyConstruct.Username) && !string.IsNullOrEmpty(proxyConstruct.Password))
                {
                    proxy.Credentials = new NetworkCredential(proxyConstruct.Username, proxyConstruct.Password);
                }
                // WebRequest.DefaultWebProxy is process-wide, so from here on this proxy also
                // applies to every other WebRequest the process makes, not just this client.
                WebRequest.DefaultWebProxy = proxy;
            }
        }

        /// <summary>
        /// Checks existence by fetching the container's attributes. Success means the container
        /// exists, and a ResourceNotFound storage error means it doesn't. Any other storage error,
        /// such as a rejected key, is rethrown rather than reported as false.
        /// </summary>
        public bool ContainerExists(string containerName)
        {
            Boolean bExists = false;
            try
            {
                CloudBlobContainer container = blobClient.GetContainerReference(containerName);
                container.FetchAttributes();
                bExists = true;
            }
            catch (StorageClientException e)
            {
                if (e.ErrorCode == StorageErrorCode.ResourceNotFound)
                {
                    bExists = false;
                }
                else
                {
                    throw;
                }
            }
            return bExists;
        }

        /// <summary>
        /// The container is fetched before the blob, so a missing container also returns false
        /// through the same ResourceNotFound branch. Each check costs one round trip, and other
        /// storage errors reach the caller.
        /// </summary>
        public bool BlobExists(string containerName, string blobName)
        {
            Boolean bExists = false;
            try
            {
                CloudBlobContainer container = blobClient.GetContainerReference(containerName);
                container.FetchAttributes();

                CloudBlob blob = container.GetBlobReference(blobName);
                blob.FetchAttributes();

                bExists = true;
            }
            catch (StorageClientException e)
            {
                if (e.ErrorCode == StorageErrorCode.ResourceNotFound)
                {
                    bExists = false;
                }
                else
                {
                    throw;
                }
            }
            return bExists;
        }

        /// <summary>
        /// Returns one row per container whose name starts with prefix. The columns Name, Uri,
        /// ETag, LastModifiedUTC and Metadata must stay in the order WriteContainersInResultSegment
        /// fills them.
        /// </summary>
        public DataSet ListContainers(string prefix, string listingDetails)
        {
            var resultDataset = new DataSet(new string[] { "Name", "Uri", "ETag", "LastModifiedUTC", "Metadata" });

            // List all containers in storage. Since there might be a large number of containers, use segmented listing.
            try
            {
                ContainerListingDetails AzureListingDetails = ContainerListingDetails.None;
                // Parsing ignores case and accepts comma-separated flag names. If the string
                // doesn't parse, TryParse sets the out value to the enum's zero value, so listing
                // goes on instead of failing.
                Enum.TryParse<ContainerListingDetails>(listingDetails, true, out AzureListingDetails);

                // The null last argument means no continuation token, so the first request starts
                // at the beginning of the listing.
                ResultSegment<CloudBlobContainer> resultSegment = blobClient.ListContainersSegmented(prefix, AzureListingDetails, PageLimit, null);
                if (resultSegment != null)
                {
                    foreach (var container in resultSegment.Results)
                    {
                        WriteContainersInResultSegment(resultDataset, container);
                    }

                    // After the first segment, one more segment is read when HasMoreResults is
                    // set. The loop below then keeps calling GetNext while the latest segment
                    // still carries a continuation token, so rows are added in page order.
                    if (resultSegment.HasMoreResults)
                    {
                        resultSegment = resultSegment.GetNext();
                        foreach (var container in resultSegment.Results)
                        {
                            WriteContainersInResultSegment(resultDataset, container);
                        }
                    }
                    while (resultSegment.ContinuationToken != null)
                    {
                        resultSegment = resultSegment.GetNext();
                        foreach (var container in resultSegment.Results)
                        {
                            WriteContainersInResultSegment(resultDataset, container);
                        }
                    }

                }
                return resultDataset;
            }
            catch (StorageClientException)
            {
                // Storage errors are rethrown unchanged with their original stack trace, and the
                // partly filled dataset is not returned.
                throw;
            }

  
        }

        /// <summary>
        /// Turns one container into a row. ETag and time stay empty strings when Properties is
        /// null. Metadata becomes one string of key=value lines: keys owner and env with values ops
        /// and test give "owner=ops" and "env=test", each followed by a newline.
        /// </summary>
        private static void WriteContainersInResultSegment(DataSet resultDataset, CloudBlobContainer container)
        {
            string ETag = string.Empty;
            string strLastModifiedUTC = string.Empty;
       
            if (container.Properties != null)
            { 
                ETag = container.Properties.ETag;
                strLastModifiedUTC = container.Properties.LastModifiedUtc.ToString();
            }

            var sbMetaData = new StringBuilder();
            if (container.Metadata != null)
            {
                foreach (string key in container.Metadata.Keys)
                {
                   // Get returns all values stored under a key, joined by commas, when there is
                   // more than one.
                   sbMetaData.AppendLine(string.Format("{0}={1}",key , container.Metadata.Get(key)));
                }
            }
            resultDataset.Rows.Add(resultDataset.CreateRow(container.Name, container.Uri, ETag, strLastModifiedUTC, sbMetaData.ToString()));

        }

        /// <summary>
        /// Writes one row for a listing item, in the 15-column order that ListBlobs declares. A
        /// CloudBlob fills the property columns, a CloudBlobDirectory fills only Name, Uri and
        /// Parent, and any other item type adds no row.
        /// </summary>
        private static void WriteBlobsInResultSegment(DataSet resultDataset, IListBlobItem blobItem)
        {
            CloudBlob blob = blobItem as CloudBlob;
            CloudBlobDirectory dir = blobItem as CloudBlobDirectory;
            string ETag = string.Empty;
            string strLastModifiedUTC = string.Empty;
            string strCacheControl = string.Empty;
            string strContentEncoding = string.Empty;
            string strContentLanguage = string.Empty;
            string strContentMD5 = string.Empty;
            string strContentType = string.Empty;
            string strLength = string.Empty;
            string leaseStatus = string.Empty;
            string blobType = string.Empty;
            string strSnapShot = string.Empty;
            string strParentURI = string.Empty;
            string basename = string.Empty;
            var sbMetaData = new StringBuilder();
           
            if (blob != null)
            {
                if (blob.Properties != null)
                {
                    ETag = blob.Properties.ETag;
                    strLastModifiedUTC = blob.Properties.LastModifiedUtc.ToString();
                    strCacheControl = blob.Properties.CacheControl;
                    strContentEncoding = blob.Properties.ContentEncoding;
                    strContentLanguage = blob.Properties.ContentLanguage;
                    strContentMD5 = blob.Properties.ContentMD5;
                    strContentType = blob.Properties.ContentType;
                    strLength = blob.Properties.Length.ToString();
                    leaseStatus = blob.Properties.LeaseStatus.ToString();
                    blobType = blob.Properties.BlobType.ToString();
                 }
                // SnapshotTime has a value only for snapshot entries, so this column stays empty
                // for a base blob.
                if (blob.SnapshotTime != null)
                    strSnapShot = blob.SnapshotTime.ToString();
                if (blob.Metadata != null)
                {
                    foreach (string key in blob.Metadata.Keys)
                    {
                        sbMetaData.AppendLine(string.Format("{0}={1}", key, blob.Metadata.Get(key)));
                    }
                }
                if (blob.Parent != null)
                    strParentURI = blob.Parent.Uri.ToString();
                // The name shown is the item URI with the parent URI text removed. When the parent
                // URI is P and the blob URI is P followed by "a.txt", Name becomes "a.txt".
                basename = blob.Uri.ToString().Replace(strParentURI, string.Empty);
                resultDataset.Rows.Add(resultDataset.CreateRow(basename,
                        blob.Uri,
                        strLastModifiedUTC,
                        strLength,
                        ETag,
                        strParentURI,
                        blobType,
                        strContentType,
                        strContentEncoding,
                        strContentLanguage,
                        strCacheControl,
                        strContentMD5,
                        leaseStatus,
                        strSnapShot,
                        sbMetaData.ToString()));
            }
            else if (dir != null)
            {
                if (dir.Parent != null)
                    strParentURI = dir.Parent.Uri.ToString();
                // Directory rows are trimmed the same way, so a virtual folder "archive/" under
                // parent P shows as "archive/". Every property column stays empty.
                basename = dir.Uri.ToString().Replace(strParentURI, string.Empty);
                resultDataset.Rows.Add(resultDataset.CreateRow(basename,
                        dir.Uri,
                        strLastModifiedUTC,
                        strLength,
                        ETag,
                        strParentURI,
                        blobType,
                        strContentType,
                        strContentEncoding,
                        strContentLanguage,
                        strCacheControl,
                        strContentMD5,
                        leaseStatus,
                        strSnapShot,
                        sbMetaData.ToString()));
            }
        }
        /// <summary>
        /// Creates the container, sets its public access level, then writes metadata if any was
        /// supplied. These are three separate service calls, so a failure partway leaves the
        /// container with only the steps that already succeeded.
        /// </summary>
        public void CreateContainer(string containerName, ContainerPublicAccessType accessType, NameValueCollection metadata)
        {
            CloudBlobContainer container = blobClient.GetContainerReference(containerName);
            // Create the container if it doesn't already exist.
            container.Create();
            //Set blob permission            
            BlobContainerPermissions p = new BlobContainerPermissions();

            // Maps the plugin's access enum to the library's. PublicContainer allows anonymous
            // listing and reads, PublicBlob allows anonymous blob reads only, and Private or any
            // unrecognised value turns anonymous access off.
            switch (accessType)
            {
                case ContainerPublicAccessType.PublicContainer:
                    p.PublicAccess = BlobContainerPublicAccessType.Container;
                    break;
                case ContainerPublicAccessType.PublicBlob:
                    p.PublicAccess = BlobContainerPublicAccessType.Blob;
                    break;
                case ContainerPublicAccessType.Private:
                default:
                    p.PublicAccess = BlobContainerPublicAccessType.Off;
                    break;
            }
            container.SetPermissions(p);

            // Clearing before adding makes the supplied collection the container's entire
            // metadata, which SetMetadata then saves. An empty collection skips this step.
            if (metadata.Count > 0)
            {
                container.Metadata.Clear();
                container.Metadata.Add(metadata);
                container.SetMetadata();
            }

        }
        /// <summary>
        /// Deleting a container removes the blobs it holds as well.
        /// </summary>
        public void DeleteContainer(string containerName)
        {
            CloudBlobContainer container = blobClient.GetContainerReference(containerName);

            // Delete the blob container.
            container.Delete();
        }
        /// <summary>
        /// Applies up to three independent updates, each only when asked for: public access level,
        /// metadata and stored access policies. Attributes are fetched first so metadata edits
        /// start from the values currently stored.
        /// </summary>
        public void UpdateContainer(string containerName, UpdateContainerConstruct construct)
        {
            CloudBlobContainer container = blobClient.GetContainerReference(containerName);
            container.FetchAttributes();

            if (construct.UpdatePublicAccess)
            {
                BlobContainerPermissions p = new BlobContainerPermissions();

                // Same mapping as in CreateContainer; Private and any unrecognised value turn
                // anonymous access off.
                switch (construct.PublicAccess)
                {
                    case ContainerPublicAccessType.PublicContainer:
                        p.PublicAccess = BlobContainerPublicAccessType.Container;
                        break;
                    case ContainerPublicAccessType.PublicBlob:
                        p.PublicAccess = BlobContainerPublicAccessType.Blob;
                        break;
                    case ContainerPublicAccessType.Private:
                    default:
                        p.PublicAccess = BlobContainerPublicAccessType.Off;
                        break;
                }
                container.SetPermissions(p);
            }
            //Update Container MetaData
            if (construct.ClearMetadata || (construct.MetaData != null && construct.MetaData.Count > 0))
            {
                // Without ClearMetadata, NameValueCollection.Add appends to the fetched metadata,
                // so a key that already exists gets a second value instead of being replaced.
                if (construct.ClearMetadata)
                    container.Metadata.Clear();
                if (construct.MetaData != null)
                    container.Metadata.Add(construct.MetaData);
                container.SetMetadata();
            }
            //Update Container Share Access Policies
            if (construct.ClearPolicies || (construct.Policies != null && construct.Policies.Count > 0))
            {
                // Permissions are read again from the service, so the policy list starts from what
                // is stored and the access level set earlier in this call is kept when they are
                // written back.
                BlobContainerPermissions p = container.GetPermissions();
                if (construct.ClearPolicies)
                    p.SharedAccessPolicies.Clear();
                if (construct.Policies != null)
                {
                    foreach (SharedAccessPolicyConstruct policy in construct.Policies)
                    {
                        SharedAccessPolicy ap = new SharedAccessPolicy();
                        // Each flag adds its bit only when true. Read and List set give Read |
                        // List, and all four false give no permissions.
                        ap.Permissions = (policy.Read ? SharedAccessPermissions.Read : 0)
                             | (policy.Write ? SharedAccessPermissions.Write : 0)
                            | (policy.Delete ? SharedAccessPermissions.Delete : 0)
                            | (policy.List ? SharedAccessPermissions.List : 0);
                        // Convert.ToDateTime parses with the current culture, and ToUniversalTime
                        // treats an unspecified-kind value as local time. On a machine at UTC+2,
                        // "10:00" is stored as 08:00 UTC.
                        ap.SharedAccessStartTime = Convert.ToDateTime(policy.StartTime).ToUniversalTime();
                        ap.SharedAccessExpiryTime = Convert.ToDateTime(policy.ExpiryTime).ToUniversalTime();

                        p.SharedAccessPolicies.Add(policy.Name, ap);
                    }
                }
                container.SetPermissions(p);
            }

        }

        /// <summary>
        /// Returns the stored access policies as rows of Name, Permissions, StartTime and
        /// ExpiryTime. The container's public access level comes back through publicAccess as the
        /// enum name, such as "Off", "Container" or "Blob".
        /// </summary>
        public DataSet GetContainerPermissions(string containerName,out string publicAccess)
        {
            DataSet resultDataset = new DataSet(new string[] { "Name", "Permissions", "StartTime", "ExpiryTime" });
            CloudBlobContainer container = blobClient.GetContainerReference(containerName);
            BlobContainerPermissions p = container.GetPermissions();
            publicAccess = p.PublicAccess.ToString();
             if (p.SharedAccessPolicies != null)
             {
                 foreach (string policyName in p.SharedAccessPolicies.Keys)
                {
                    SharedAccessPolicy policy = p.SharedAccessPolicies[policyName];
                    resultDataset.Rows.Add(resultDataset.CreateRow(policyName,
                        policy.Permissions,
                        policy.SharedAccessStartTime.Value,
                        policy.SharedAccessExpiryTime.Value));
                }
            }
            return resultDataset;
        }

        /// <summary>
        /// Lists items whose full path starts with prefix. With flatListing true, every blob under
        /// the prefix is returned and there are no directory entries. With it false, only one level
        /// is returned, with virtual folders as CloudBlobDirectory items; both kinds go through
        /// WriteBlobsInResultSegment.
        /// </summary>
        public DataSet ListBlobs(string prefix, Boolean flatListing, string listingDetails)
        {
            var resultDataset = new DataSet(new string[] { "Name", "Uri", "LastModifiedUTC", "Length",
                                                            "ETag", "Parent", "BlockType", "ContentType", "ContentEncoding", "ContentLanguage", "CacheControl", "ContentMD5", "LeaseStatus","SnapshotTime","Metadata" });
            // List blobs in the blob container. Since there might be a large number of results, use segmented listing
            try
            {
                BlobListingDetails AzureListingDetails = BlobListingDetails.None;
                // Same parsing rule as in ListContainers: case is ignored, comma-separated flags
                // are allowed, and an unparsable value becomes the enum's zero value.
                Enum.TryParse<BlobListingDetails>(listingDetails, true, out AzureListingDetails);
                
                BlobRequestOptions options = new BlobRequestOptions();
                options.UseFlatBlobListing = flatListing;
                options.BlobListingDetails = AzureListingDetails;

                // The prefix begins with the container name, so a bare name such as "photos"
                // becomes "photos/" and lists that container from its root. A prefix that already
                // contains a slash, such as "photos/thumbs", is used unchanged.
                if (!prefix.Contains(Path.AltDirectorySeparatorChar.ToString()))
                    prefix = prefix + Path.AltDirectorySeparatorChar;
                ResultSegment<IListBlobItem> resultSegment = blobClient.ListBlobsWithPrefixSegmented(prefix,PageLimit,null, options);
                if (resultSegment != null)
                {
                    foreach (var blobItem in resultSegment.Results)
                    {
                        WriteBlobsInResultSegment(resultDataset, blobItem);
                    }

                    // Paging works as in ListContainers: one extra segment when HasMoreResults is
                    // set, then more segments while a continuation token remains.
                    if (resultSegment.HasMoreResults)
                    {
                        resultSegment = resultSegment.GetNext();
                        foreach (var blobItem in resultSegment.Results)
                        {
                            WriteBlobsInResultSegment(resultDataset, blobItem);
                        }
                    }
                    while (resultSegment.ContinuationToken != null)
                    {
                        resultSegment = resultSegment.GetNext();
                        foreach (var blobItem in resultSegment.Results)
                        {
                            WriteBlobsInResultSegment(resultDataset, blobItem);
                        }
                    }
                }
                return resultDataset;
            }
            catch (StorageClientException)
            {
                throw;
            }

        }

        public void DownloadBlob(string containerName, string blobName, string fileName)
        {
            CloudBlobContainer container = blobClient.GetContainerReference(containerName);
            CloudBlob blob = container.GetBlobReference(blobName);
            blob.DownloadToFile(fileName);
        }
        /// <summary>
        /// Returns the blob's content read as text by the client library, not as raw bytes.
        /// </summary>
        public string DownloadBlobText(string containerName, string blobName)
        {
            CloudBlobContainer container = blobClient.GetContainerReference(containerName);
            CloudBlob blob = container.GetBlobReference(blobName);
            return blob.DownloadText();
        }

        /// <summary>
        /// The blob is named after the local file name alone, so uploading "C:\data\report.csv"
        /// creates the blob "report.csv" at the container root.
        /// </summary>
        public void UploadBlob(string containerName, string fileName)
        {
            CloudBlobContainer container = blobClient.GetContainerReference(containerName);
            // Create the blob by uploading a local file.
            CloudBlob blob = container.GetBlobReference(Path.GetFileName(fileName));
            blob.UploadFile(fileName);
        }
        public void UploadBlobText(string containerName, string blobName, string content)
        {
            CloudBlobContainer container = blobClient.GetContainerReference(containerName);
            CloudBlob blob = container.GetBlobReference(blobName);
            blob.UploadText(content);
        }
        /// <summary>
        /// delete is parsed without regard to case into DeleteSnapshotsOption, so
        /// "includesnapshots" gives IncludeSnapshots. A string that doesn't parse falls back to the
        /// enum's zero value.
        /// </summary>
        public void DeleteBlob(string containerName, string blobName, string delete)
        {
            DeleteSnapshotsOption deleteSnapshotsOption = DeleteSnapshotsOption.None;
            Enum.TryParse<DeleteSnapshotsOption>(delete, true, out deleteSnapshotsOption);

            BlobRequestOptions options = new BlobRequestOptions() ;
            options.DeleteSnapshotsOption = deleteSnapshotsOption;

            CloudBlobContainer container = blobClient.GetContainerReference(containerName);
            CloudBlob blob = container.GetBlobReference(blobName);
            blob.Delete(options);


        }
        /// <summary>
        /// Both references come from the same blobClient, so source and destination are in the same
        /// storage account. CopyFromBlob asks the service to perform the copy.
        /// </summary>
        public void CopyBlob(
            string sourceContainerName,
            string sourceBlobName,
            string destContainerName,
            string destBlobName)
        {
            CloudBlobContainer sourceContainer = blobClient.GetContainerReference(sourceContainerName);
            CloudBlob sourceBlob = sourceContainer.GetBlobReference(sourceBlobName);

            CloudBlobContainer destContainer = blobClient.GetContainerReference(destContainerName);
            CloudBlob destBlob = destContainer.GetBlobReference(destBlobName);

            destBlob.CopyFromBlob(sourceBlob);
        }
        /// <summary>
        /// A rename is a copy followed by deleting the source, with delete as the snapshot option.
        /// The two steps are separate calls: if the copy throws, the delete never runs and the
        /// source stays, and if the delete throws, both blobs remain.
        /// </summary>
        public void RenameBlob(
            string sourceContainerName,
            string sourceBlobName,
            string destContainerName,
            string destBlobName,string delete)

        {
            CopyBlob(sourceContainerName,sourceBlobName,destContainerName,destBlobName);
            DeleteBlob(sourceContainerName,sourceBlobName,delete);
        }

        public void SnapShotBlob(
               string containerName,
               string blobName)
        {
            CloudBlobContainer container = blobClient.GetContainerReference(containerName);
            CloudBlob blob = container.GetBlobReference(blobName);
            // Asks the service for a snapshot of the blob's current content; it later appears in
            // listings that ask for snapshots.
            blob.CreateSnapshot();

        }

        /// <summary>
        /// Property and metadata changes are two separate updates, each guarded by its own flag, so
        /// either can run without the other.
        /// </summary>
        public void SetBlobProperties(string containerName, string blobName, UpdateBlobConstruct construct)
        {
            CloudBlobContainer container = blobClient.GetContainerReference(containerName);
            CloudBlob blob = container.GetBlobReference(blobName);

            if (construct.SetProperty)
            {
                // Empty fields are skipped. The blob's properties are fetched first, so the
                // fields left empty keep their stored values.
                blob.FetchAttributes();
                if (!string.IsNullOrEmpty(construct.CacheControl))
                    blob.Properties.CacheControl = construct.CacheControl;
                if (!string.IsNullOrEmpty(construct.ContentEncoding))
                    blob.Properties.ContentEncoding = construct.ContentEncoding;
                if (!string.IsNullOrEmpty(construct.ContentLanguage))
                    blob.Properties.ContentLanguage = construct.ContentLanguage;
                if (!string.IsNullOrEmpty(construct.ContentMD5))
                    blob.Properties.ContentMD5 = construct.ContentMD5;
                if (!string.IsNullOrEmpty(construct.ContentType))
                    blob.Properties.ContentType = construct.ContentType;

                // SetProperties sends the full property set held on the reference, not only the
                // fields changed above.
                blob.SetProperties();
            }
            //Update Blob MetaData
            if (construct.ClearMetadata || (construct.MetaData != null && construct.MetaData.Count > 0))
            {
                // The fresh fetch loads the stored metadata, so without ClearMetadata the supplied
                // entries are appended. As with containers, a key that is already there gets a
                // second value.
                blob.FetchAttributes();
                if (construct.ClearMetadata)
                    blob.Metadata.Clear();
                if (construct.MetaData != null)
                    blob.Metadata.Add(construct.MetaData);
                blob.SetMetadata();
            }

        }

        /// <summary>
        /// Builds a full URL carrying a shared access signature: for the container when blobName is
        /// empty, otherwise for the named blob. When policy.Name is set, the signature points to
        /// that stored access policy and takes its permissions and times from it; otherwise the ad
        /// hoc policy built below is signed.
        /// </summary>
        public  string GetSharedAccessSignature(string containerName, string blobName, SharedAccessPolicyConstruct policy)
        {
            string sharedAccessSignature = string.Empty;
            string toUrl = string.Empty;
            CloudBlobContainer container = blobClient.GetContainerReference(containerName);

            SharedAccessPolicy ap = new SharedAccessPolicy();
            // The ad hoc policy is filled only when both times are given; if either is missing, ap
            // has no permissions and no times. Times are parsed and converted to UTC as in
            // UpdateContainer.
            if (!String.IsNullOrEmpty(policy.StartTime) && !String.IsNullOrEmpty(policy.ExpiryTime))
            {
                ap.Permissions = (policy.Read ? SharedAccessPermissions.Read : 0)
                    | (policy.Write ? SharedAccessPermissions.Write : 0)
                   | (policy.Delete ? SharedAccessPermissions.Delete : 0)
                   | (policy.List ? SharedAccessPermissions.List : 0);
                ap.SharedAccessStartTime = Convert.ToDateTime(policy.StartTime).ToUniversalTime();
                ap.SharedAccessExpiryTime = Convert.ToDateTime(policy.ExpiryTime).ToUniversalTime();
            }
            
            if (String.IsNullOrEmpty(blobName))
            {
                // An empty SharedAccessPolicy goes with the stored policy name so that permissions
                // and times come only from the policy saved on the container, such as one added
                // through UpdateContainer.
                if (!String.IsNullOrEmpty(policy.Name))
                    sharedAccessSignature = container.GetSharedAccessSignature(new SharedAccessPolicy(), policy.Name);
                else
                    sharedAccessSignature = container.GetSharedAccessSignature(ap);
                // The signature string is appended directly to the URI, so the result is a
                // complete address for the resource.
                toUrl = container.Uri.ToString() + sharedAccessSignature;
            }
            else
            {
                CloudBlob blob = container.GetBlobReference(blobName);
                if (!String.IsNullOrEmpty(policy.Name))
                    sharedAccessSignature = blob.GetSharedAccessSignature(new SharedAccessPolicy(), policy.Name);
                else
                    sharedAccessSignature = blob.GetSharedAccessSignature(ap);
                toUrl = blob.Uri.ToString() + sharedAccessSignature;
            }
            return toUrl;
        }

       // Acquire a lease for write operations on blob
        public string AcquireLease(CloudBlob blob, int timeout)
        {
            // Acquires a lease through a raw protocol request and returns the lease ID from the
            // x-ms-lease-id response header. The caller must keep that ID to renew or release the
            // lease.
            StorageCredentials parentCredentials = blob.ServiceClient.Credentials;            
            // TransformUri lets credential types that work by rewriting the request address apply
            // their change, and the request is then built for the transformed URI.
            Uri transformedAddress = new Uri(parentCredentials.TransformUri(blob.Uri.ToString())); 

            HttpWebRequest req = BlobRequest.Lease(transformedAddress, timeout, LeaseAction.Acquire, null);
            // Signing comes after the request is fully built, since the signature covers the
            // request's headers.
            blob.ServiceClient.Credentials.SignRequest(req);

            // On this raw path, failures surface from GetResponse as WebException. The using block
            // disposes the response once the header is read.
            using (WebResponse response = req.GetResponse())
            {
                return response.Headers["x-ms-lease-id"];
            }
        }

        // Release lease with a lease ID or breaking lease
        public void LeaseOperation(CloudBlob blob, string leaseId, LeaseAction action, int timeout)
        {
            // Sends a renew, release or break request for a lease. Renew and release need the
            // current lease ID, while break is sent with null.
            StorageCredentials parentCredentials = blob.ServiceClient.Credentials;            
            Uri transformedAddress = new Uri(parentCredentials.TransformUri(blob.Uri.ToString()));

            HttpWebRequest req = BlobRequest.Lease(transformedAddress, timeout,action,leaseId);
            parentCredentials.SignRequest(req);
            // No body is read, so the response is closed at once to free the connection.
            req.GetResponse().Close();
        }

          //Lease a Blob
        public Boolean LeaseBlob(string containerName, string blobName, string leaseAction, ref string leaseId)
        {
            // Maps a lowercase action name to a lease call, each with a fixed 90-second timeout.
            // "acquire" writes the new ID into leaseId, "renew" and "release" read it, and "break"
            // ignores it.
            try
            {
                CloudBlobContainer container = blobClient.GetContainerReference(containerName);
                CloudBlob blob = container.GetBlobReference(blobName);
                // Matching is exact and case-sensitive; an unrecognised action makes no request
                // and still returns true.
                switch (leaseAction)
                {
                    case "acquire":
                        leaseId = AcquireLease(blob, 90);  //Set 90s timeout based on several tests
                        break;
                    case "renew":
                        LeaseOperation(blob, leaseId, LeaseAction.Renew, 90);
                        break;
                    case "release":                        
                        LeaseOperation(blob, leaseId, LeaseAction.Release, 90);
                        break;
                    case "break":
                        LeaseOperation(blob, null, LeaseAction.Break, 90);
                        break;
                }
                return true;
            }
            catch (StorageClientException)
            {
                // Only StorageClientException is named here; a WebException from the raw lease
                // requests is not caught either, so it also reaches the caller.
                throw;
            }
        }
        // Block operation, Upload block based on a block index. It's recommended 4M or less for each block
        public bool PutBlock(string containerName, string blobName, int blockId, string[] blockIds, string content)
        {
            // Uploads one uncommitted block whose ID is derived from blockId and stores that ID in
            // blockIds at the same index, so the array can go to PutBlockList in index order. The
            // caller's array must be longer than blockId.
            try
            {
                CloudBlobContainer container = blobClient.GetContainerReference(containerName);
                CloudBlockBlob largeBlob = container.GetBlockBlobReference(blobName);
                // The ID is the Base64 form of the integer's four bytes from BitConverter. On a
                // little-endian machine, blockId 1 gives bytes 01 00 00 00 and the ID "AQAAAA==".
                // Every ID has the same length, which the service requires for the blocks of one
                // blob.
                string strId = Convert.ToBase64String(BitConverter.GetBytes(blockId));
                UTF8Encoding encoding = new UTF8Encoding();
                // The text is encoded as UTF-8, so block size is counted in bytes, not characters:
                // "héllo" is five characters but six bytes.
                using (var stream = new MemoryStream(encoding.GetBytes(content)))
                {
                    // The null argument means no MD5 hash is sent with the block.
                    largeBlob.PutBlock(strId, stream, null);
                }
                // The slot is filled only after the upload succeeds, so a failed block leaves its
                // entry unchanged.
                blockIds[blockId] = strId;
                return true;
            }
            catch (StorageClientException)
            {
                throw;
            }
        }
        /// <summary>
        /// Returns the blob's block IDs in the order DownloadBlockList gives them. blockIds is set
        /// to null first so the out parameter is assigned even when a call throws.
        /// </summary>
        public bool GetBlockList(string containerName, string blobName, out string[] blockIds)
        {
            blockIds = null;
            try
            {
                CloudBlobContainer container = blobClient.GetContainerReference(containerName);
                CloudBlockBlob largeBlob = container.GetBlockBlobReference(blobName);
                IEnumerable<ListBlockItem> list = largeBlob.DownloadBlockList();
               // Count() walks the list once to size the array, and the loop walks it again to
               // copy each Name into indexes 0 to Count-1.
               blockIds = new string[list.Count()];
               int i = 0;
               foreach (ListBlockItem item in list)
               {
                   blockIds[i++] = item.Name;
               }
                return true;
            }
            catch (StorageClientException)
            {
                throw;
            }
        }
        //Commit the block list to a block Blob
        public bool PutBlockList(string containerName, string blobName,string[] blockIds )
        {
            try
            {
                // Commits the listed blocks, in array order, as the blob's content. The IDs must
                // name blocks already uploaded, for example by PutBlock, and whatever the blob
                // held before is replaced.
                CloudBlobContainer container = blobClient.GetContainerReference(containerName);
                CloudBlockBlob largeBlob = container.GetBlockBlobReference(blobName);                
                largeBlob.PutBlockList(blockIds);
                return true;
            }
            catch (StorageClientException)
            {
                throw;
            }

        }


    }
}
