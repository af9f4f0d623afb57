using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel;
using AutoMate.Plugins.Azure.HelperClasses;
using Microsoft.WindowsAzure.StorageClient;

namespace AutoMate.Plugins.Azure.Binders.AzureStorage
{
    /// <summary>
    /// Presents a UI for a user to delete a queue from the Queue Service
    /// </summary>
    public class DeleteQueueBinder : CredentialsControlBinder
    {
        private const string PQueueName = "QUEUE";

        private string _QueueName;
        /// <summary>
        /// An existing Queue name - ex: TestQueue, test-queue, tq1 ...
        /// </summary>
        /// <remarks>[DisplayName("Queue Name")]</remarks>
        public string QueueName
        {
            get { return _QueueName; }
            set { _QueueName = value; RaisePropertyChanged("QueueName"); }
        }

        /// <summary>
        /// An existing Queue name - ex: TestQueue, test-queue, tq1 ...
        /// </summary>
        public string RQueueName
        {
            get
            {
                // Whitespace-only names count as missing and are reported under the "QUEUE" key.
                if (string.IsNullOrWhiteSpace(QueueName))
                    throw new MissingRequiredParameterException(PQueueName);

                return QueueName;
            }
       }

        #region Protected Methods
        public override void Load(AmlParam p, IContext context)
        {
            base.Load(p, context);
            QueueName = p.GetString(PQueueName);
        }

        public override void Save(AmlParam p, IContext context)
        {
            base.Save(p, context);
            // Saved even when blank; validation is deferred to RQueueName.
            p.Set(PQueueName, QueueName, false);
        }
        #endregion
    }
}
