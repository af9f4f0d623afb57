/*
 * Holds the name of a table to delete, read from and written under the "TABLE" key after the base
 * binder's own settings, and checked by RTableName when a value is required.
 */
using System.Text;
using System.ComponentModel;
using AutoMate.Plugins.Azure.HelperClasses;

namespace AutoMate.Plugins.Azure.Binders.AzureStorage
{
    /// <summary>
    /// Presents a UI for a user to delete a table
    /// </summary>
    public class DeleteTableBinder : CredentialsControlBinder
    {
        private const string PTableName = "TABLE";

        private string _TableName;
        /// <summary>
        /// Name of the table to delete
        /// </summary>
        /// <remarks>[DisplayName("Table Name")]</remarks>
        public string TableName
        {
            get { return _TableName; }
            set { _TableName = value; RaisePropertyChanged("TableName"); }
        }
        public string RTableName
        {
            get
            {
                // An empty or whitespace-only name, such as "  ", counts as missing and raises the
                // exception with the key "TABLE" instead of returning the name.
                if (string.IsNullOrWhiteSpace(TableName))
                    throw new MissingRequiredParameterException(PTableName);

                return TableName;
            }
        }
        #region Protected Methods
        public override void Load(AmlParam p, IContext context)
        {
            // The base settings are loaded before this binder's own key.
            base.Load(p, context);
            TableName = p.GetString(PTableName);
        }
        public override void Save(AmlParam p, IContext context)
        {
            base.Save(p, context);
            p.Set(PTableName, TableName, false);
        }
        #endregion
    }
}
