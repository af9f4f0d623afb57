using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Text;
using Automate.Plugins.AzureStorage.Constructs;
using AutoMate.Plugins.Types;
using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Queue;
using Microsoft.WindowsAzure.Storage.Queue.Protocol;

namespace Automate.Plugins.AzureStorage.Client
{
    /// <summary>
    /// Wraps one CloudQueueClient. ConnectToAzureStorage must be called before any other member.
    /// </summary>
    public class QueueClient
    {
        /// <summary>
        /// Page size for segmented listings, as in BlobClient; a get reads at most 32 messages,
        /// the service's limit.
        /// </summary>
        private int PageLimit = 10;
        private const int MaxMessages = 32;
        private CloudQueueClient queueClient;

        public void ConnectToAzureStorage(AzureStorgeConfigConstruct config)
        {
            queueClient = StorageConnection.CreateAccount(config).CreateCloudQueueClient();
            StorageConnection.SetTimeout(queueClient.DefaultRequestOptions, config);
        }

        public DataSet ListQueues(string prefix, string listingDetails)
        {
            var resultDataset = new DataSet(new string[] { "Name", "Uri", "Metadata" });
            QueueListingDetails details = QueueListingDetails.None;
            // Unrecognised text leaves None, so no metadata is read.
            Enum.TryParse<QueueListingDetails>(listingDetails, true, out details);

            QueueContinuationToken token = null;
            do
            {
                QueueResultSegment segment = queueClient.ListQueuesSegmented(prefix, details, PageLimit, token, null, null);
                foreach (CloudQueue queue in segment.Results)
                {
                    resultDataset.Rows.Add(resultDataset.CreateRow(queue.Name, queue.Uri, FormatMetadata(queue.Metadata)));
                }
                token = segment.ContinuationToken;
            }
            while (token != null);
            return resultDataset;
        }

        /// <summary>Returns false when the queue was there already.</summary>
        public bool CreateQueue(string queueName)
        {
            return queueClient.GetQueueReference(queueName).CreateIfNotExists();
        }

        public void DeleteQueue(string queueName)
        {
            queueClient.GetQueueReference(queueName).Delete();
        }

        public void ClearQueue(string queueName)
        {
            queueClient.GetQueueReference(queueName).Clear();
        }

        /// <summary>
        /// The pairs are added to the queue's metadata; with clearMetadata they replace it.
        /// </summary>
        public void SetQueueMetadata(string queueName, NameValueCollection metadata, bool clearMetadata)
        {
            CloudQueue queue = queueClient.GetQueueReference(queueName);
            queue.FetchAttributes();
            if (clearMetadata)
                queue.Metadata.Clear();
            foreach (string key in metadata.Keys)
            {
                queue.Metadata[key] = metadata[key];
            }
            queue.SetMetadata();
        }

        /// <summary>Up to 32 messages, left visible.</summary>
        public DataSet PeekMessages(string queueName)
        {
            return MessagesDataSet(queueClient.GetQueueReference(queueName).PeekMessages(MaxMessages));
        }

        public void PutMessage(string queueName, string content, TimeSpan? timeToLive)
        {
            queueClient.GetQueueReference(queueName).AddMessage(new CloudQueueMessage(content), timeToLive);
        }

        /// <summary>
        /// Reads up to count messages (or every message, for a count of zero), hidden for the
        /// visibility timeout, and deletes each once read when asked to.
        /// </summary>
        public List<CloudQueueMessage> GetMessages(string queueName, int count, TimeSpan? visibilityTimeout, bool delete)
        {
            CloudQueue queue = queueClient.GetQueueReference(queueName);
            var messages = new List<CloudQueueMessage>();
            while (count == 0 || messages.Count < count)
            {
                int batch = count == 0 ? MaxMessages : Math.Min(MaxMessages, count - messages.Count);
                // A message seen again (a visibility timeout of zero) ends the read.
                var received = queue.GetMessages(batch, visibilityTimeout).Where(m => !messages.Any(r => r.Id == m.Id)).ToList();
                if (received.Count == 0)
                    break;
                foreach (CloudQueueMessage message in received)
                {
                    if (delete)
                        queue.DeleteMessage(message);
                    messages.Add(message);
                }
            }
            return messages;
        }

        public void DeleteMessage(string queueName, string messageId, string popReceipt)
        {
            queueClient.GetQueueReference(queueName).DeleteMessage(messageId, popReceipt);
        }

        /// <summary>One row a message: id, pop receipt, content, times and dequeue count.</summary>
        public static DataSet MessagesDataSet(IEnumerable<CloudQueueMessage> messages)
        {
            var resultDataset = new DataSet(new string[] { "Id", "PopReceipt", "Content", "InsertionTime", "ExpirationTime", "DequeueCount" });
            foreach (CloudQueueMessage message in messages)
            {
                resultDataset.Rows.Add(resultDataset.CreateRow(message.Id,
                    message.PopReceipt ?? string.Empty,
                    message.AsString,
                    message.InsertionTime.HasValue ? message.InsertionTime.Value.UtcDateTime.ToString() : string.Empty,
                    message.ExpirationTime.HasValue ? message.ExpirationTime.Value.UtcDateTime.ToString() : string.Empty,
                    message.DequeueCount));
            }
            return resultDataset;
        }

        private static string FormatMetadata(IDictionary<string, string> metadata)
        {
            // One "key=value" line per entry, as BlobClient writes container metadata.
            var sbMetaData = new StringBuilder();
            foreach (var pair in metadata)
            {
                sbMetaData.AppendLine(string.Format("{0}={1}", pair.Key, pair.Value));
            }
            return sbMetaData.ToString();
        }
    }
}
