/*
 * Empties a storage queue as a workflow step and writes the step's readable description.
 * DescribeStep formats the queue name, then appends the account name for a custom connection or
 * the session name otherwise. Run casts the binder and gets a queue client from StepHelper using
 * the binder and context. It then clears the queue through StepHelper.Call.
 */
using System;

using AutoMate.Plugins.Azure.Actions;
using AutoMate.Plugins.Azure.Binders.AzureStorage;
using AutoMate.Plugins.Azure.Client;
using AutoMate.Plugins.Azure.HelperClasses;

using R = AutoMate.Resources.Plugins.Azure.R;


namespace AutoMate.Plugins.Azure.Activities.Azure
{
    [Activity(Id = "clear_queue", BelongsTo = typeof(AzureStorageAction), BinderType = typeof(ClearQueueBinder))]
    [ActivityMetadata(ResourceClass = typeof(R), LabelResource = "ActivityLabelAzureStorgeClearQueue", TitleResource = "ActivityTitleAzureStorgeClearQueue", CategoryResource = "CategoryQueue", KeywordsResource = "ActivityKeywordsAzureStorgeClearQueue", HelpId = 1001201)]
    public class ClearQueueActivity : ActivityInfo
    {
        public override void DescribeStep(DescribeStepArgs args)
        {
            var binder = args.Binder as ClearQueueBinder;
            var builder = args.Builder;

            builder.Append(String.Format(R.ActivitySDAzureStorgeClearQueue, binder.QueueName));

            var prov = binder.Provider;

            // A custom connection is described by its account, and every other provider value is
            // described by its session name.
            if(prov == ConnectionType.Custom)
            {
                var accname = binder.AccountName;
                builder.Append(String.Format(R.ActivitySDAzureStorageAccount, accname));
            }
            else
            {
                var session = binder.SessionName;
                builder.Append(String.Format(R.ActivitySDAzureStorageSession, session));
            }


            
        }

        public override void Run(GenericBinder binder, IContext context)
        {
            var b = (ClearQueueBinder)binder;
            // Run uses the R-prefixed queue name, while DescribeStep shows QueueName.
            string queue = b.RQueueName;
            var client = StepHelper.Queue(b, context);
            StepHelper.Call(() => client.ClearQueue(queue));
        }
    }
}
