/*
 * Defines the list_tables step of AzureStorageAction, which lists tables through a table client
 * and stores the result in a named dataset of the run context.
 */
using System;
using System.Text;
using AutoMate.Resources.Plugins.Azure;
using AutoMate.Plugins.Azure.Actions;
using AutoMate.Plugins.Azure.Binders.AzureStorage;
using AutoMate.Plugins.Azure.Client;
using AutoMate.Plugins.Azure.HelperClasses;

namespace AutoMate.Plugins.Azure.Activities.Azure {
    [ActivityMetadata(ResourceClass = typeof(AutoMate.Resources.Plugins.Azure.R), LabelResource = "ActivityLabelAzureStorgeListTables", TitleResource = "ActivityTitleAzureStorgeListTables", CategoryResource = "CategoryTable", KeywordsResource = "ActivityKeywordsAzureStorgeListTables", HelpId=1001227)]
    [Activity(Id = "list_tables", BelongsTo = typeof(AzureStorageAction), BinderType = typeof(ListTablesBinder))]
    public class ListTablesActivity : ActivityInfo {
        public override void DescribeStep(DescribeStepArgs args) {
            ListTablesBinder binder = args.Binder as ListTablesBinder;
            StringBuilder sb = args.Builder;

            // The description names only the target dataset and does not show the prefix filter.
            sb.Append(String.Format(R.ActivitySDAzureStorageListTables, binder.Dataset));
            sb.Append(Utilities.GetSessionString(binder));
        }

        public override void Run(GenericBinder binder, IContext context) {
            var b = (ListTablesBinder)binder;
            string dataset = b.RDataset;
            var client = StepHelper.Table(b, context);
            // SetDataset receives the value StepHelper.Call returns, so the dataset is written
            // only after ListTables finishes. Prefix is read as is, while the dataset name uses
            // the resolved RDataset.
            context.SetDataset(dataset, StepHelper.Call(() => client.ListTables(b.Prefix)));
        }
    }
}
