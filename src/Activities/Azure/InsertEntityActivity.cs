/*
 * Inserts one entity into a table. Run resolves the table name, partition key and row key, and
 * turns the binder's PropertyGrid into properties with StepHelper.Properties. It then gets a table
 * client and inserts through StepHelper.Call. DescribeStep shows the keys and the table with the
 * session text.
 */
using System;

using AutoMate.Plugins.Azure.Actions;
using AutoMate.Plugins.Azure.Binders.AzureStorage;
using AutoMate.Plugins.Azure.Client;
using AutoMate.Plugins.Azure.HelperClasses;

using R = AutoMate.Resources.Plugins.Azure.R;


namespace AutoMate.Plugins.Azure.Activities.Azure
{
    [Activity(Id = "insert_entity", BelongsTo = typeof(AzureStorageAction), BinderType = typeof(InsertEntityBinder))]
    [ActivityMetadata(ResourceClass = typeof(R), LabelResource = "ActivityLabelAzureStorgeInsertEntity", TitleResource = "ActivityTitleAzureStorgeInsertEntity", CategoryResource = "CategoryTable", KeywordsResource = "ActivityKeywordsAzureStorgeInsertEntity", HelpId = 1001222)]
    public class InsertEntityActivity : ActivityInfo
    {
        public override void DescribeStep(DescribeStepArgs args)
        {
            var binder = args.Binder as InsertEntityBinder;
            var builder = args.Builder;

            builder.Append(String.Format(R.ActivitySDAzureStorageInsertEntity, binder.PartitionKey, binder.RowKey, binder.TableName));
            builder.Append(Utilities.GetSessionString(binder));
        }

        public override void Run(GenericBinder binder, IContext context)
        {
            var b = (InsertEntityBinder)binder;
            string table = b.RTableName;
            string partitionKey = b.RPartitionKey;
            string rowKey = b.RRowKey;
            // The properties are converted before the client is made, so an error in conversion
            // stops the step before any client exists.
            var properties = StepHelper.Properties(b.PropertyGrid);
            var client = StepHelper.Table(b, context);
            StepHelper.Call(() => client.InsertEntity(table, partitionKey, rowKey, properties));
        }
    }
}
