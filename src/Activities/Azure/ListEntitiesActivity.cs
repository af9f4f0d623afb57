/*
 * Queries a table and stores the matching entities as a dataset. Run resolves the table and
 * dataset names and gets a table client from StepHelper. It then sets the dataset to what
 * ListEntities returns through StepHelper.Call. DescribeStep shows the table and dataset with the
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
    [Activity(Id = "list_entities", BelongsTo = typeof(AzureStorageAction), BinderType = typeof(ListEntitiesBinder))]
    [ActivityMetadata(ResourceClass = typeof(R), LabelResource = "ActivityLabelAzureStorgeListEntities", TitleResource = "ActivityTitleAzureStorgeListEntities", CategoryResource = "CategoryTable", KeywordsResource = "ActivityKeywordsAzureStorgeListEntities", HelpId = 1001225)]
    public class ListEntitiesActivity : ActivityInfo
    {
        public override void DescribeStep(DescribeStepArgs args)
        {
            var binder = args.Binder as ListEntitiesBinder;
            var builder = args.Builder;

            builder.Append(String.Format(R.ActivitySDAzureStorageListEntities, binder.TableName, binder.Dataset));
            builder.Append(Utilities.GetSessionString(binder));
        }

        public override void Run(GenericBinder binder, IContext context)
        {
            var b = (ListEntitiesBinder)binder;
            string table = b.RTableName;
            string dataset = b.RDataset;
            var client = StepHelper.Table(b, context);
            // b.Query is passed unresolved. The dataset is set only after the call returns, so a
            // call that throws never reaches SetDataset.
            context.SetDataset(dataset, StepHelper.Call(() => client.ListEntities(table, b.Query)));
        }
    }
}
