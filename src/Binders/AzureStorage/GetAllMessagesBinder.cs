using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel;
using AutoMate.Plugins.Azure.HelperClasses;
using Microsoft.WindowsAzure.StorageClient;
using AutoMate.Plugins.Azure.Actions;

namespace AutoMate.Plugins.Azure.Binders.AzureStorage
{
    /// <summary>
    /// Presents a UI for a user to get messages from selected queue
    /// </summary>
    public class GetAllMessagesBinder : CredentialsControlBinder
    {
        /// <summary>
        /// An existing Queue name - ex: TestQueue, test-queue, tq1 ...
        /// </summary>
        /// <remarks>[DisplayName("Queue Name")]</remarks>
        public const string PQueueName = "QUEUE";

        /// <summary>
        /// AutoMate dataset in which to store results.
        /// </summary>
        /// <remarks>[DisplayName("Result Dataset Name")]</remarks>
        public const string PDataset = "RESULTDATASET";

        /// <summary>
        /// Optional - if true, delete message after it is returned
        /// </summary>
        /// <remarks>[DisplayName("Delete message after it is returned")]</remarks>
        public const string PDelete = "DELETE";

        /// <summary>
        /// Optional - time in seconds until message is returned
        /// </summary>
        /// <remarks>[DisplayName("Visibility Timeout (sec)")]</remarks>
        public const string PVisibilityTimeout = "VISIBILITY";

        /// <summary>
        /// Optional - Folder to write out Message to</summary>
        /// <remarks>[DisplayName("Folder")]</remarks>
        public const string PFolder = "FOLDER";

        /// <summary>
        /// Optional - whether to save messages to file system or to variables
        /// </summary>
        /// <remarks>[DisplayName("Save")]</remarks>
        public const string PSaveMode = "SAVEMODE";

        private string _QueueName;
        /// <summary>
        /// An existing Queue name - ex: TestQueue, test-queue, tq1 ...
        /// </summary>
        public string QueueName
        {
            get { return _QueueName; }
            set { _QueueName = value; RaisePropertyChanged("QueueName"); }
        }

        private string _Dataset;
        /// <summary>
        /// AutoMate dataset in which to store results.
        /// </summary>
        public string Dataset
        {
            get { return _Dataset; }
            set { _Dataset = value; RaisePropertyChanged("Dataset"); }
        }

        private bool _bDelete;
        /// <summary>
        /// Optional - if true, delete message after it is returned
        /// </summary>
        public bool bDelete
        {
            get { return _bDelete; }
            set { _bDelete = value; RaisePropertyChanged("bDelete"); }
        }

        private string _VisibilityTimeout;
        /// <summary>
        /// Optional - time in seconds until message is returned
        /// </summary>
        public string VisibilityTimeout
        {
            get { return _VisibilityTimeout; }
            set { _VisibilityTimeout = value; RaisePropertyChanged("VisibilityTimeout"); }
        }


        private string _Folder;
        /// <summary>
        /// Optional - Folder to write out Message to
        /// </summary>
        public string Folder
        {
            get { return _Folder; }
            set { _Folder = value; RaisePropertyChanged("Folder"); }
        }

        private bool _bSaveMessage;
        public bool bSaveMessage
        {
            get { return _bSaveMessage; }
            set { _bSaveMessage = value; RaisePropertyChanged("bSaveMessage"); }
        }

        private SaveMode _SaveMode;
        /// <summary>
        /// Optional - whether to save messages to file system or to variables
        /// </summary>
        public SaveMode SaveMode
        {
            get { return _SaveMode; }
            set { _SaveMode = value; RaisePropertyChanged("SaveMode"); }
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

        /// <summary>
        /// AutoMate dataset in which to store results.
        /// </summary>
        public string RDataset
        {
            get
            {
                if (string.IsNullOrWhiteSpace(Dataset))
                    throw new MissingRequiredParameterException(PDataset);

                return Dataset;
            }
        }

        #region Protected Methods
        public override void Load(AmlParam p, IContext context)
        {
            base.Load(p, context);
            
            QueueName = p.GetString(PQueueName);
            Dataset = p.GetString(PDataset);
            // Missing delete flag loads as true; Save writes it with the same default.
            bDelete = p.GetBoolean(PDelete, true);
            VisibilityTimeout = p.GetString(PVisibilityTimeout);
            Folder = p.GetString(PFolder);
            // Saving to disk is inferred from whether a folder key exists at all, not from a
            // stored flag; saving a folder is what turns this back on.
            bSaveMessage = p.Has(PFolder);
            // Steps with no save mode stored load as Donotsave, which is also why Save omits that
            // value.
            SaveMode = p.GetEnum<SaveMode>(PSaveMode, SaveMode.Donotsave, false);
        }

        public override void Save(AmlParam p, IContext context)
        {
            base.Save(p, context);
            p.Set(PQueueName, QueueName, false);
            p.Set(PDataset, Dataset, false);
            p.Set(PVisibilityTimeout, VisibilityTimeout, false);
            p.Set(PDelete, bDelete, true);
            // When saving is off, folder and save mode are both left out, so a later load sees
            // bSaveMessage false and SaveMode Donotsave.
            if (bSaveMessage)
            {
                p.Set(PFolder, Folder);
                // Donotsave is never written; it is the load default, so omitting it round-trips
                // to the same value.
                if (SaveMode != SaveMode.Donotsave)
                {
                    p.Set(PSaveMode, SaveMode);
                }
            }
        }
        #endregion
    }
}
