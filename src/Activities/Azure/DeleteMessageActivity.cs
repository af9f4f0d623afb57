/*
 * Defines the delete_message step of AzureStorageAction. It has two description paths: one reads
 * raw ID and QUEUE entries from an AmlParam, and the other reads the typed DeleteMessageBinder,
 * and both fill the same resource string. A run takes the resolved queue name, message id and post
 * receipt and asks a queue client to delete the message.
 */
using System;
using System.Text;
using AutoMate.Resources.Plugins.Azure;
using AutoMate.Plugins.Azure.Actions;
using AutoMate.Plugins.Azure.Binders.AzureStorage;
using AutoMate.Plugins.Azure.Client;
using AutoMate.Plugins.Azure.HelperClasses;

namespace AutoMate.Plugins.Azure.Activities.Azure {
    [ActivityMetadata(ResourceClass = typeof(AutoMate.Resources.Plugins.Azure.R), LabelResource = "ActivityLabelAzureStorgeDeleteMessage", TitleResource = "ActivityTitleAzureStorgeDeleteMessage", CategoryResource = "CategoryQueue", KeywordsResource = "ActivityKeywordsAzureStorgeDeleteMessage", HelpId=1001212)]
    [Activity(Id = "delete_message", BelongsTo = typeof(AzureStorageAction), BinderType = typeof(DeleteMessageBinder))]
    public class DeleteMessageActivity : ActivityInfo {
        public override string GetStepDescription(AmlParam p) {
            StringBuilder sb = new StringBuilder();
            // Id goes to {0} and queue to {1}, the same order DescribeStep uses with the binder's
            // fields.
            sb.Append(String.Format(R.ActivitySDAzureStorageDeleteMessage, p.GetString("ID"), p.GetString("QUEUE")));
            sb.Append(Utilities.GetSessionString(p, this.Action));
            return sb.ToString();
        }

        public override void DescribeStep(DescribeStepArgs args) {
            DeleteMessageBinder binder = args.Binder as DeleteMessageBinder;
            StringBuilder sb = args.Builder;

            sb.Append(String.Format(R.ActivitySDAzureStorageDeleteMessage, binder.Id, binder.QueueName));
            sb.Append(Utilities.GetSessionString(binder));
        }

        public override void Run(GenericBinder binder, IContext context) {
            var b = (DeleteMessageBinder)binder;
            string queue = b.RQueueName;
            string id = b.RId;
            // RPostReceipt is passed to DeleteMessage as the third argument, after the queue and
            // id.
            string receipt = b.RPostReceipt;
            var client = StepHelper.Queue(b, context);
            StepHelper.Call(() => client.DeleteMessage(queue, id, receipt));
        }
    }
}
