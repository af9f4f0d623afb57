// Stand-in for the old storage client's options, permissions, listing segments and errors,
// each converted to or from its WindowsAzure.Storage 9.3.3 counterpart.
using System;
using System.Collections.Generic;
using System.Net;
using Real = Microsoft.WindowsAzure.Storage;

namespace Microsoft.WindowsAzure.StorageClient
{
    public enum ContainerListingDetails { None = 0, Metadata = 1, All = 1 }

    public enum QueueListingDetails { None = 0, Metadata = 1, All = 1 }

    [Flags]
    public enum BlobListingDetails { None = 0, Snapshots = 1, Metadata = 2, UncommittedBlobs = 4, All = 7 }

    public enum DeleteSnapshotsOption { None, IncludeSnapshots, DeleteSnapshotsOnly }

    public enum BlobContainerPublicAccessType { Off, Container, Blob }

    [Flags]
    public enum SharedAccessPermissions { None = 0, Read = 1, Write = 2, Delete = 4, List = 8 }

    public class BlobRequestOptions
    {
        public DeleteSnapshotsOption DeleteSnapshotsOption { get; set; }
        public bool UseFlatBlobListing { get; set; }
        public BlobListingDetails BlobListingDetails { get; set; }
    }

    public class SharedAccessPolicy
    {
        public SharedAccessPermissions Permissions { get; set; }
        public DateTime? SharedAccessStartTime { get; set; }
        public DateTime? SharedAccessExpiryTime { get; set; }

        /// <summary>The 9.3.3 policy; an empty one (as passed with a stored policy's name) is none.</summary>
        internal Real.Blob.SharedAccessBlobPolicy ToReal()
        {
            if (Permissions == SharedAccessPermissions.None && SharedAccessStartTime == null && SharedAccessExpiryTime == null)
                return null;
            return new Real.Blob.SharedAccessBlobPolicy
            {
                Permissions = (Real.Blob.SharedAccessBlobPermissions)(int)Permissions,
                SharedAccessStartTime = ToOffset(SharedAccessStartTime),
                SharedAccessExpiryTime = ToOffset(SharedAccessExpiryTime)
            };
        }

        internal static SharedAccessPolicy FromReal(Real.Blob.SharedAccessBlobPolicy policy)
        {
            return new SharedAccessPolicy
            {
                Permissions = (SharedAccessPermissions)((int)policy.Permissions & 15),
                SharedAccessStartTime = policy.SharedAccessStartTime.HasValue ? policy.SharedAccessStartTime.Value.UtcDateTime : (DateTime?)null,
                SharedAccessExpiryTime = policy.SharedAccessExpiryTime.HasValue ? policy.SharedAccessExpiryTime.Value.UtcDateTime : (DateTime?)null
            };
        }

        private static DateTimeOffset? ToOffset(DateTime? time)
        {
            return time.HasValue ? new DateTimeOffset(time.Value.ToUniversalTime()) : (DateTimeOffset?)null;
        }
    }

    public class BlobContainerPermissions
    {
        public BlobContainerPermissions()
        {
            SharedAccessPolicies = new Dictionary<string, SharedAccessPolicy>();
        }

        public BlobContainerPublicAccessType PublicAccess { get; set; }

        public Dictionary<string, SharedAccessPolicy> SharedAccessPolicies { get; private set; }
    }

    public class ResultContinuation
    {
        internal ResultContinuation(Real.Blob.BlobContinuationToken token)
        {
            Token = token;
        }

        internal Real.Blob.BlobContinuationToken Token { get; private set; }
    }

    /// <summary>One page of a listing; GetNext asks the service for the page after it.</summary>
    public class ResultSegment<T>
    {
        private readonly Func<ResultContinuation, ResultSegment<T>> next;

        internal ResultSegment(IEnumerable<T> results, Real.Blob.BlobContinuationToken token, Func<ResultContinuation, ResultSegment<T>> next)
        {
            Results = results;
            ContinuationToken = token == null ? null : new ResultContinuation(token);
            this.next = next;
        }

        public IEnumerable<T> Results { get; private set; }

        public ResultContinuation ContinuationToken { get; private set; }

        public bool HasMoreResults
        {
            get { return ContinuationToken != null; }
        }

        public ResultSegment<T> GetNext()
        {
            return next(ContinuationToken);
        }
    }

    public enum StorageErrorCode { None, ResourceNotFound }

    public class StorageExtendedErrorInformation
    {
        public string ErrorCode { get; internal set; }
    }

    /// <summary>A storage service error, with the HTTP status and the service's own error code.</summary>
    public class StorageClientException : Exception
    {
        internal StorageClientException(Real.StorageException inner) : base(inner.Message, inner)
        {
            var info = inner.RequestInformation;
            StatusCode = (HttpStatusCode)info.HttpStatusCode;
            ExtendedErrorInformation = new StorageExtendedErrorInformation
            {
                ErrorCode = info.ExtendedErrorInformation != null ? info.ExtendedErrorInformation.ErrorCode : info.ErrorCode
            };
            // Here the code comes from the HTTP status alone: a 404 gives ResourceNotFound and any
            // other status gives None, and StorageErrorCode has only these two members, whereas
            // the old client's StorageErrorCode has many more.
            ErrorCode = StatusCode == HttpStatusCode.NotFound ? StorageErrorCode.ResourceNotFound : StorageErrorCode.None;
        }

        public StorageErrorCode ErrorCode { get; private set; }

        public HttpStatusCode StatusCode { get; private set; }

        public StorageExtendedErrorInformation ExtendedErrorInformation { get; private set; }
    }

    /// <summary>Runs a 9.3.3 call and turns its service error into a StorageClientException.</summary>
    internal static class Service
    {
        public static T Call<T>(Func<T> call)
        {
            try
            {
                return call();
            }
            catch (Real.StorageException e)
            {
                throw new StorageClientException(e);
            }
        }

        public static void Call(Action call)
        {
            Call(() => { call(); return 0; });
        }
    }
}
