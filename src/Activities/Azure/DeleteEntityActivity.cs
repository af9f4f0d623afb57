/*
 * Defines the delete_entity step of AzureStorageAction. Its description shows the entity's keys
 * and table, and a run reads the resolved table, partition key and row key from the binder and
 * asks a table client to delete that entity.
 */
using System;
using System.Text;
using AutoMate.Resources.Plugins.Azure;
using AutoMate.Plugins.Azure.Actions;
using AutoMate.Plugins.Azure.Binders.AzureStorage;
using AutoMate.Plugins.Azure.Client;
using AutoMate.Plugins.Azure.HelperClasses;

namespace AutoMate.Plugins.Azure.Activities.Azure {
    [ActivityMetadata(ResourceClass = typeof(AutoMate.Resources.Plugins.Azure.R), LabelResource = "ActivityLabelAzureStorgeDeleteEntity", TitleResource = "ActivityTitleAzureStorgeDeleteEntity", CategoryResource = "CategoryTable", KeywordsResource = "ActivityKeywordsAzureStorgeDeleteEntity", HelpId=1001211)]
    [Activity(Id = "delete_entity", BelongsTo = typeof(AzureStorageAction), BinderType = typeof(DeleteEntityBinder))]
    public class DeleteEntityActivity : ActivityInfo {
        public override void DescribeStep(DescribeStepArgs args) {
            DeleteEntityBinder binder = args.Binder as DeleteEntityBinder;
            StringBuilder sb = args.Builder;

            // Arguments are passed as partition key {0}, row key {1}, table {2}.
            sb.Append(String.Format(R.ActivitySDAzureStorageDeleteEntity, binder.PartitionKey, binder.RowKey, binder.TableName));
            sb.Append(Utilities.GetSessionString(binder));
        }

        public override void Run(GenericBinder binder, IContext context) {
            var b = (DeleteEntityBinder)binder;
            string table = b.RTableName;
            string partitionKey = b.RPartitionKey;
            // All three values are read before the client is built, and no name check is made
            // here, unlike create_table.
            string rowKey = b.RRowKey;
            var client = StepHelper.Table(b, context);
            StepHelper.Call(() => client.DeleteEntity(table, partitionKey, rowKey));
        }
    }
}
