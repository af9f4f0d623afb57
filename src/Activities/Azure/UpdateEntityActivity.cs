/*
 * Updates one table entity and can move it to new keys. Run resolves the table name and the
 * current partition and row keys, and converts the binder's Property values with
 * StepHelper.Properties. It then gets a table client and calls UpdateEntity through
 * StepHelper.Call.
 */
using System;

using AutoMate.Plugins.Azure.Actions;
using AutoMate.Plugins.Azure.Binders.AzureStorage;
using AutoMate.Plugins.Azure.Client;
using AutoMate.Plugins.Azure.HelperClasses;

using R = AutoMate.Resources.Plugins.Azure.R;


namespace AutoMate.Plugins.Azure.Activities.Azure
{
    [Activity(Id = "update_entity", BelongsTo = typeof(AzureStorageAction), BinderType = typeof(UpdateEntityBinder))]
    [ActivityMetadata(ResourceClass = typeof(R), LabelResource = "ActivityLabelAzureStorgeUpdateEntity", TitleResource = "ActivityTitleAzureStorgeUpdateEntity", CategoryResource = "CategoryTable", KeywordsResource = "ActivityKeywordsAzureStorgeUpdateEntity", HelpId = 1001234)]
    public class UpdateEntityActivity : ActivityInfo
    {
        public override void DescribeStep(DescribeStepArgs args)
        {
            var binder = args.Binder as UpdateEntityBinder;
            var builder = args.Builder;

            builder.Append(String.Format(R.ActivitySDAzureStorageUpdateEntity, binder.PartitionKey, binder.RowKey, binder.TableName));
            builder.Append(Utilities.GetSessionString(binder));
        }

        public override void Run(GenericBinder binder, IContext context)
        {
            var b = (UpdateEntityBinder)binder;
            string table = b.RTableName;
            string partitionKey = b.RPartitionKey;
            string rowKey = b.RRowKey;
            // The source here is Property, not PropertyGrid as in InsertEntityActivity.
            var properties = StepHelper.Properties(b.Property);
            var client = StepHelper.Table(b, context);
            // The new partition and row keys go in unresolved, next to the resolved current keys.
            // The client decides what blank new keys mean.
            StepHelper.Call(() => client.UpdateEntity(table, partitionKey, rowKey, properties, b.NewPartitionKey, b.NewRowKey));
        }
    }
}
