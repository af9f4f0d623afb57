/*
 * Lists the account's queues into a dataset. Run gets a queue client, filters the queues by Prefix
 * with the chosen listing detail, and stores the result under the resolved dataset name. Two
 * description methods build the same text, one from stored parameters and one from the binder.
 * Each adds the session text from Utilities.GetSessionString.
 */
using System;
using System.Data;
using System.Text;

using AutoMate.Plugins.Azure.Actions;
using AutoMate.Plugins.Azure.Binders.AzureStorage;
using AutoMate.Plugins.Azure.Client;
using AutoMate.Plugins.Azure.HelperClasses;

using R = AutoMate.Resources.Plugins.Azure.R;


namespace AutoMate.Plugins.Azure.Activities.Azure
{
    [Activity(Id = "list_queue", BelongsTo = typeof(AzureStorageAction), BinderType = typeof(ListQueuesBinder))]
    [ActivityMetadata(ResourceClass = typeof(R), LabelResource = "ActivityLabelAzureStorgeListQueues", TitleResource = "ActivityTitleAzureStorgeListQueues", CategoryResource = "CategoryQueue", KeywordsResource = "ActivityKeywordsAzureStorgeListQueues", HelpId = 1001226)]
    public class ListQueuesActivity : ActivityInfo
    {
        public override string GetStepDescription(AmlParam p)
        {
            var res = new StringBuilder();
            // The literal "RESULTDATASET" is the same key as Parameters.ParamDataset.
            res.Append(String.Format(R.ActivitySDAzureStorageListQueues, p.GetString("RESULTDATASET")));
            res.Append(Utilities.GetSessionString(p, Action));
            return res.ToString();
        }

        public override void DescribeStep(DescribeStepArgs args)
        {
            var binder = args.Binder as ListQueuesBinder;
            var builder = args.Builder;

            builder.Append(String.Format(R.ActivitySDAzureStorageListQueues, binder.Dataset));
            builder.Append(Utilities.GetSessionString(binder));
        }

        public override void Run(GenericBinder binder, IContext context)
        {
            var b = (ListQueuesBinder)binder;
            string dataset = b.RDataset;
            var client = StepHelper.Queue(b, context);
            // Prefix and ListingDetail go to the client unresolved.
            context.SetDataset(dataset, StepHelper.Call(() => client.ListQueues(b.Prefix, b.ListingDetail)));
        }
    }
}
