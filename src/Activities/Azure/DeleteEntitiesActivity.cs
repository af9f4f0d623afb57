/*
 * Deletes the table entities that match a query, as a workflow step. DescribeStep formats the
 * table name and appends the session text from Utilities.GetSessionString. Run resolves the table
 * name and gets a table client from StepHelper for the binder and context. It then passes the
 * query to the client through StepHelper.Call.
 */
using System;

using AutoMate.Plugins.Azure.Actions;
using AutoMate.Plugins.Azure.Binders.AzureStorage;
using AutoMate.Plugins.Azure.Client;
using AutoMate.Plugins.Azure.HelperClasses;

using R = AutoMate.Resources.Plugins.Azure.R;


namespace AutoMate.Plugins.Azure.Activities.Azure
{
    [Activity(Id = "delete_entities", BelongsTo = typeof(AzureStorageAction), BinderType = typeof(DeleteEntitiesBinder))]
    [ActivityMetadata(ResourceClass = typeof(R), LabelResource = "ActivityLabelAzureStorgeDeleteEntities", TitleResource = "ActivityTitleAzureStorgeDeleteEntities", CategoryResource = "CategoryTable", KeywordsResource = "ActivityKeywordsAzureStorgeDeleteEntities", HelpId = 1001210)]
    public class DeleteEntitiesActivity : ActivityInfo
    {
        public override void DescribeStep(DescribeStepArgs args)
        {
            var binder = args.Binder as DeleteEntitiesBinder;
            var builder = args.Builder;

            builder.Append(String.Format(R.ActivitySDAzureStorageDeleteEntities, binder.TableName));
            builder.Append(Utilities.GetSessionString(binder));
        }

        public override void Run(GenericBinder binder, IContext context)
        {
            var b = (DeleteEntitiesBinder)binder;
            string table = b.RTableName;
            var client = StepHelper.Table(b, context);
            // b.Query goes to the client as it stands, so that query decides which entities are
            // deleted.
            StepHelper.Call(() => client.DeleteEntities(table, b.Query));
        }
    }
}
