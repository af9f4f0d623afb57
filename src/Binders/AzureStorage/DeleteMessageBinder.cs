using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel;
using AutoMate.Plugins.Azure.HelperClasses;
using Microsoft.WindowsAzure.StorageClient;

namespace AutoMate.Plugins.Azure.Binders.AzureStorage
{
    /// <summary>
    /// Presents a UI for a user to delete a message from a selected queue
    /// </summary>
    public class DeleteMessageBinder : CredentialsControlBinder
    {
        private const string PQueueName = "QUEUE";
        private const string PId = "ID";
        private const string PPostReceipt = "POSTRECEIPT";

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

        private string _Id;
        /// <summary>
        /// GUID representing the message in the queue.
        /// </summary>
        /// <remarks>[DisplayName("Message Id")]</remarks>
        public string Id
        {
            get { return _Id; }
            set { _Id = value; RaisePropertyChanged("Id"); }
        }

        private string _PostReceipt;
        /// <summary>
        /// A string token that was returned when the message was retrieved from the queue, 
        /// and which must be matching to delete the message
        /// </summary>
        /// <remarks>[DisplayName("Post Receipt")]</remarks>
        public string PostReceipt
        {
            get { return _PostReceipt; }
            set { _PostReceipt = value; RaisePropertyChanged("PostReceipt"); }
        }

        /// <summary>
        /// An existing Queue name - ex: TestQueue, test-queue, tq1 ...
        /// </summary>
        public string RQueueName
        {
            get
            {
                if (string.IsNullOrWhiteSpace(QueueName))
                    throw new MissingRequiredParameterException(PQueueName);

                return QueueName;
            }
        }

        public string RId
        {          
            get
            {
                // Id and post receipt are both required; a blank one throws under its own key.
                if (string.IsNullOrWhiteSpace(Id))
                    throw new MissingRequiredParameterException(PId);

                return Id;
            }
        }

        public string RPostReceipt
        {            
            get
            {
                // The receipt must be the one returned when the message was retrieved, so it
                // cannot be defaulted.
                if (string.IsNullOrWhiteSpace(PostReceipt))
                    throw new MissingRequiredParameterException(PPostReceipt);

                return PostReceipt;
            }
        }

        #region Protected Methods
        public override void Load(AmlParam p, IContext context)
        {
            base.Load(p, context);

            QueueName = p.GetString(PQueueName);
            Id = p.GetString(PId);
            PostReceipt = p.GetString(PPostReceipt);
        }

        public override void Save(AmlParam p, IContext context)
        {
            base.Save(p, context);
            // All three values are saved even when blank; the R* getters enforce presence later.
            p.Set(PQueueName, QueueName, false);
            p.Set(PId, Id, false);
            p.Set(PPostReceipt, PostReceipt, false);
        }
        #endregion
    }
}
