using System.Linq;
using System.Text;
using System.ComponentModel;
using AutoMate.Plugins.Azure.HelperClasses;
using Microsoft.WindowsAzure.StorageClient;

namespace AutoMate.Plugins.Azure.Binders.AzureStorage
{
    /// <summary>
    /// Presents a UI for a user to dowload entities from the Table Service
    /// </summary>
    public class DownloadEntitiesBinder : CredentialsControlBinder
    {
        private const string PTableName = "TABLE";
        private const string PFile = "FILE";
        private const string POverwrite = "OVERWRITE";
        private const string PResultVariable = "RESULTVARIABLE";
        private const string PIncludeColumnTypes = "INCLUDECOLUMNTYPES";
        private const string PUseColumnHeader = "USECOLUMNHEADER";
        private const string PIncludeNullValues = "INCLUDENULLVALUES";

        private string _TableName;
        /// <summary>
        /// An existing table name - ex: TestTable, test-table, tc1 ...
        /// </summary>
        /// <remarks>[DisplayName("Table Name")]</remarks>
        public string TableName
        {
            get { return _TableName; }
            set { _TableName = value; RaisePropertyChanged("TableName"); }
        }

        private string _File;
        /// <summary>
        /// File to write results to
        /// </summary>
        /// <remarks>[DisplayName("File")]</remarks>
        public string File
        {
            get { return _File; }
            set { _File = value; RaisePropertyChanged("File"); }
        }

        private bool _bOverwrite;
        /// <summary>
        /// Specifies whether a file will be overwrited if a file with the same name exists
        /// </summary>
        /// <remarks>[DisplayName("Overwrite Existing File")]</remarks>
        public bool bOverwrite
        {
            get { return _bOverwrite; }
            set { _bOverwrite = value; RaisePropertyChanged("bOverwrite"); }
        }

        private bool _bIncludeColumnTypes;
        /// <summary>
        /// Whether to include data types in first row of result set
        /// </summary>
        /// <remarks>[DisplayName("Include column types")][DefaultValue(false)]</remarks>
        public bool bIncludeColumnTypes
        {
            get { return _bIncludeColumnTypes; }
            set { _bIncludeColumnTypes = value; RaisePropertyChanged("bIncludeColumnTypes"); }
        }

        private bool _bUseColumnHeader;
        /// <summary>
        /// Whether to include column names in first row of result set
        /// </summary>
        /// <remarks>[DisplayName("Use column headers")][DefaultValue(false)]</remarks>
        public bool bUseColumnHeader
        {
            get { return _bUseColumnHeader; }
            set { _bUseColumnHeader = value; RaisePropertyChanged("bUseColumnHeader"); }
        }

        private bool _bIncludeNullValues;
        /// <summary>
        /// Whether to include null values
        /// </summary>
        /// <remarks>[DisplayName("Include null values")][DefaultValue(false)]</remarks>
        public bool bIncludeNullValues
        {
            get { return _bIncludeNullValues; }
            set { _bIncludeNullValues = value; RaisePropertyChanged("bIncludeNullValues"); }
        }

        /// <summary>
        /// An existing table name - ex: TestTable, test-table, tc1 ...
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

        public string RFile
        {
            get
            {
                // File is mandatory for this step; blank or whitespace throws under the "FILE"
                // key.
                if (string.IsNullOrWhiteSpace(File))
                    throw new MissingRequiredParameterException(PFile);

                return File;
            }
        }

        #region Protected Methods
        public override void Load(AmlParam p, IContext context)
        {
            base.Load(p, context);

            TableName = p.GetString(PTableName);
            File = p.GetString(PFile);
            bOverwrite = p.GetBoolean(POverwrite);
            bIncludeColumnTypes = p.GetBoolean(PIncludeColumnTypes);
            // Column headers and null values default to on when absent, while column types and
            // overwrite default to off.
            bUseColumnHeader = p.GetBoolean(PUseColumnHeader, true);
            bIncludeNullValues = p.GetBoolean(PIncludeNullValues, true);
        }

        public override void Save(AmlParam p, IContext context)
        {
            base.Save(p, context);
            p.Set(PTableName, TableName, false);
            // File is always saved even though the runtime reads it through RFile, which throws
            // when blank.
            p.Set(PFile, File, false);
            p.Set(POverwrite, bOverwrite, false);

            p.Set(PIncludeColumnTypes, bIncludeColumnTypes, false);
            // Saved with the same true default used on load so the round trip is stable.
            p.Set(PUseColumnHeader, bUseColumnHeader, true);
            p.Set(PIncludeNullValues, bIncludeNullValues, true);
        }
        #endregion
    }
}
