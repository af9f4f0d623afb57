using System.Linq;
using System.Text;
using System.ComponentModel;
using AutoMate.Plugins.Azure.HelperClasses;
using Microsoft.WindowsAzure.StorageClient;

namespace AutoMate.Plugins.Azure.Binders.AzureStorage
{
    /// <summary>
    /// Presents a UI for a user to delete an entity from a selected table
    /// </summary>
    public class DeleteEntityBinder : CredentialsControlBinder
    {
        private const string PTableName = "TABLE";
        /// <summary>
        /// These keys are public so other code can refer to them by the same names used in storage.
        /// </summary>
        public const string PPartitionKey = "PARTITIONKEY";
        public const string PRowKey = "ROWKEY";

        private string _TableName;
        /// <summary>
        /// An existing table name - ex: TestTable, test-table, tt1 ...
        /// </summary>
        /// <remarks>[DisplayName("Table Name")]</remarks>
        public string TableName
        {
            get { return _TableName; }
            set { _TableName = value; RaisePropertyChanged("TableName"); }
        }

        private string _PartitionKey;
        /// <summary>
        /// What PartitionKey value must have to be deteled from the table.
        /// </summary>
        /// <remarks>[DisplayName("Partition Key")]</remarks>
        public string PartitionKey
        {
            get { return _PartitionKey; }
            set { _PartitionKey = value; RaisePropertyChanged("PartitionKey"); }
        }

        private string _RowKey;
        /// <summary>
        /// What RowKey value must have to be deleted from the table.
        /// </summary>
        /// <remarks>[DisplayName("Row Key")]</remarks>
        public string RowKey
        {
            get { return _RowKey; }
            set { _RowKey = value; RaisePropertyChanged("RowKey"); }
        }

        /// <summary>
        /// An existing table name - ex: TestTable, test-table, tt1 ...
        /// </summary>
        public string RTableName
        {
            get
            {
                if (string.IsNullOrWhiteSpace(TableName))
                    throw new MissingRequiredParameterException(PTableName);

                return TableName;
            }
        }

        public string RPartitionKey
        {
            get
            {
                // An entity is addressed by partition key and row key together, so both must be
                // non-blank.
                if (string.IsNullOrWhiteSpace(PartitionKey))
                    throw new MissingRequiredParameterException(PPartitionKey);

                return PartitionKey;
            }
        }

        public string RRowKey
        {
            get
            {
                if (string.IsNullOrWhiteSpace(RowKey))
                    throw new MissingRequiredParameterException(PRowKey);

                return RowKey;
            }
        }

        #region Protected Methods
        public override void Load(AmlParam p, IContext context)
        {
            base.Load(p, context);

            TableName = p.GetString(PTableName);
            PartitionKey = p.GetString(PPartitionKey);
            RowKey = p.GetString(PRowKey);
        }

        public override void Save(AmlParam p, IContext context)
        {
            base.Save(p, context);
            p.Set(PTableName, TableName, false);
            p.Set(PPartitionKey, PartitionKey, false);
            // Blank keys are saved as-is; the missing-parameter error appears only when the R*
            // getter runs.
            p.Set(PRowKey, RowKey, false);
        }
        #endregion
    }
}
