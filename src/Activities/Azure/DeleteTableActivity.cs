/*
 * Defines the delete_table step of AzureStorageAction, described from the binder's TableName and
 * run by passing the resolved RTableName to a table client's DeleteTable.
 */
using System;
using System.Text;
using AutoMate.Resources.Plugins.Azure;
using AutoMate.Plugins.Azure.Actions;
using AutoMate.Plugins.Azure.Binders.AzureStorage;
using AutoMate.Plugins.Azure.Client;
using AutoMate.Plugins.Azure.HelperClasses;

namespace AutoMate.Plugins.Azure.Activities.Azure {
    [ActivityMetadata(ResourceClass = typeof(AutoMate.Resources.Plugins.Azure.R), LabelResource = "ActivityLabelAzureStorgeDeleteTable", TitleResource = "ActivityTitleAzureStorgeDeleteTable", CategoryResource = "CategoryTable", KeywordsResource = "ActivityKeywordsAzureStorgeDeleteTable", HelpId=1001214)]
    [Activity(Id = "delete_table", BelongsTo = typeof(AzureStorageAction), BinderType = typeof(DeleteTableBinder))]
    public class DeleteTableActivity : ActivityInfo {
        public override void DescribeStep(DescribeStepArgs args) {
            DeleteTableBinder binder = args.Binder as DeleteTableBinder;
            StringBuilder sb = args.Builder;

            sb.Append(String.Format(R.ActivitySDAzureStorageDeleteTable, binder.TableName));
            sb.Append(Utilities.GetSessionString(binder));
        }

        public override void Run(GenericBinder binder, IContext context) {
            var b = (DeleteTableBinder)binder;
            // Unlike create_table, no name validation precedes the call, and the resolved name
            // goes straight to the client.
            string table = b.RTableName;
            var client = StepHelper.Table(b, context);
            // The client comes from StepHelper.Table and the call runs inside StepHelper.Call, as
            // in the other table steps.
            StepHelper.Call(() => client.DeleteTable(table));
        }
    }
}
