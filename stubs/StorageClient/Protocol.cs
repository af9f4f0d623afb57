// Stand-in for the old storage client's raw protocol requests, built by WindowsAzure.Storage 9.3.3.
using System;
using System.Net;
using Microsoft.WindowsAzure.Storage;
using Real = Microsoft.WindowsAzure.Storage.Blob;

namespace Microsoft.WindowsAzure.StorageClient.Protocol
{
    public enum LeaseAction { Acquire, Renew, Release, Break }

    public static class BlobRequest
    {
        /// <summary>
        /// An unsigned lease request for the blob at this address: an acquired lease is infinite;
        /// renew and release name the lease; break needs none.
        /// </summary>
        public static HttpWebRequest Lease(Uri uri, int timeout, LeaseAction action, string leaseId)
        {
            var condition = action == LeaseAction.Renew || action == LeaseAction.Release ? AccessCondition.GenerateLeaseCondition(leaseId) : null;
            int? duration = action == LeaseAction.Acquire ? -1 : (int?)null;
            return Real.Protocol.BlobHttpWebRequestFactory.Lease(uri, timeout, (Real.LeaseAction)(int)action, null, duration, null, condition, new OperationContext());
        }
    }
}
