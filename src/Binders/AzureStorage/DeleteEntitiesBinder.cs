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
    public class DeleteEntitiesBinder : CredentialsControlBinder
    {
        private const string PTableName = "TABLE";
        private const string PQuery = "QUERY";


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

        private string _Query;
        /// <summary>
        /// What Query value must have to be deteled from the table.
        /// </summary>
        /// <remarks>[DisplayName("Query")][DefaultValue("PartitionKey eq 'RowKeyValue'")]</remarks>
        public string Query
        {
            get { return _Query; }
            set { _Query = value; RaisePropertyChanged("Query"); }
        }

        /// <summary>
        /// An existing table name - ex: TestTable, test-table, tt1 ...
        /// </summary>
        public string RTableName
        {
            get
            {
                // Only the table name is required; the query has no required getter.
                if (string.IsNullOrWhiteSpace(TableName))
                    throw new MissingRequiredParameterException(PTableName);

                return TableName;
            }
        }       

        #region Protected Methods
        public override void Load(AmlParam p, IContext context)
        {
            base.Load(p, context);

            TableName = p.GetString(PTableName);
            Query = p.GetString(PQuery);
        }

        public override void Save(AmlParam p, IContext context)
        {
            base.Save(p, context);
            p.Set(PTableName, TableName, false);

            // A blank query is not stored and loads back as empty; no default filter is supplied
            // here.
            if (!string.IsNullOrWhiteSpace(Query))
            {
                p.Set(PQuery, Query);
            }
        }
        #endregion
    }
}
