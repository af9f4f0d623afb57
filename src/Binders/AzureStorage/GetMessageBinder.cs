using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel;
using AutoMate.Plugins.Azure.HelperClasses;
using Microsoft.WindowsAzure.StorageClient;

namespace AutoMate.Plugins.Azure.Binders.AzureStorage
{
    /// <summary>
    /// Presents a UI for a user to get one message from selected queue
    /// </summary>
    public class GetMessageBinder : CredentialsControlBinder
    {
        private const string PQueueName = "QUEUE";
        private const string PDataset = "RESULTDATASET";
        private const string PVisibilityTimeout = "VISIBILITY";
        private const string PDelete = "DELETE";
        private const string PFile = "FILE";
        private const string POverwrite = "OVERWRITE";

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

        private string _Dataset;
        /// <summary>
        /// AutoMate dataset in which result is stored.
        /// </summary>
        /// <remarks>[DisplayName("Result Dataset Name")]</remarks>
        public string Dataset
        {
            get { return _Dataset; }
            set { _Dataset = value; RaisePropertyChanged("Dataset"); }
        }

        private string _VisibilityTimeout;
        /// <summary>
        /// Optional - Visibility timeout time in seconds
        /// </summary>
        /// <remarks>[DisplayName("Visibility Timeout (sec)")]</remarks>
        public string VisibilityTimeout
        {
            get { return _VisibilityTimeout; }
            set { _VisibilityTimeout = value; RaisePropertyChanged("VisibilityTimeout"); }
        }

        private bool _bDelete;
        /// <summary>
        /// Optional - If true, message will be deleted after it is returned
        /// </summary>
        /// <remarks>[DisplayName("Delete message after it is returned")][DefaultValue(true)]</remarks>
        public bool bDelete
        {
            get { return _bDelete; }
            set { _bDelete = value; RaisePropertyChanged("bDelete"); }
        }

        private string _File;
        /// <summary>
        /// Optional - File on disk to write out Message to
        /// </summary>
        /// <remarks>[DisplayName("File")]</remarks>
        public string File
        {
            get { return _File; }
            set { _File = value; RaisePropertyChanged("File"); }
        }

        private bool _bOverwrite;
        /// <summary>
        /// If true, overwrites any existing file.
        /// </summary>
        /// <remarks>[DisplayName("Overwrite existing file")]</remarks>
        public bool bOverwrite
        {
            get { return _bOverwrite; }
            set { _bOverwrite = value; RaisePropertyChanged("bOverwrite"); }
        }

        /// <summary>
        /// An existing Queue name - ex: TestQueue, test-queue, tq1 ...
        /// </summary>
        public string RQueueName
        {
            get
            {
                // Whitespace counts as missing, so a blank queue name fails here rather than at
                // the storage call.
                if (string.IsNullOrWhiteSpace(QueueName))
                    throw new MissingRequiredParameterException(PQueueName);

                return QueueName;
            }
        }

        /// <summary>
        /// AutoMate dataset in which result is stored.
        /// </summary>
        public string RDataset
        {
            get
            {
                // Read by the run-time step; a blank dataset name raises the missing-parameter
                // error keyed by "RESULTDATASET".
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
            // The stored key and this constant must stay "RESULTDATASET"; renaming it orphans
            // datasets saved by existing steps.
            Dataset = p.GetString(PDataset);
            VisibilityTimeout = p.GetString(PVisibilityTimeout);
            // A step saved before the delete option existed loads with deletion on, matching the
            // declared default of true.
            bDelete = p.GetBoolean(PDelete, true);
            File = p.GetString(PFile);
            bOverwrite = p.GetBoolean(POverwrite);
        }

        public override void Save(AmlParam p, IContext context)
        {
            base.Save(p, context);
            p.Set(PQueueName, QueueName, false);
            p.Set(PDataset, Dataset, false);
            p.Set(PVisibilityTimeout, VisibilityTimeout, false);
            // Delete is saved with the same default of true used on load, so a round trip keeps
            // the value unchanged.
            p.Set(PDelete, bDelete, true);

            // File and overwrite are written only when a file path is given; with no file the
            // overwrite flag is dropped and loads back as false.
            if (!string.IsNullOrWhiteSpace(File))
            {
                p.Set(PFile, File);
                p.Set(POverwrite, bOverwrite, false);                
            }
        }
        #endregion
    }
}
