/*
 * Peeks at messages in a queue and stores the result as a dataset. Only the queue name is sent to
 * the client.
 */
using System;
using System.Linq;

namespace AutoMate.Plugins.Azure.Activities.Azure
{
	using AutoMate.Plugins;
	using AutoMate.Plugins.Azure.Actions;
	using AutoMate.Plugins.Azure.Binders.AzureStorage;
	using AutoMate.Plugins.Azure.Client;
	using AutoMate.Resources.Plugins.Azure;
	using AutoMate.Plugins.Azure.HelperClasses;
	
	[ActivityMetadata(
	   ResourceClass = typeof(R),
	   HelpId = 1001228,

	   LabelResource = "ActivityLabelAzureStorgePeekMessages",
	   TitleResource = "ActivityTitleAzureStorgePeekMessages",

	   CategoryResource = "CategoryQueue",

	   KeywordsResource = "ActivityKeywordsAzureStorgePeekMessages")]
	[Activity(
		Id = "peek_messages",
		BelongsTo = typeof(AzureStorageAction),
		BinderType = typeof(PeekMessagesBinder)
	)]
	public class PeekMessagesActivity : ActivityInfo
	{
		public override void DescribeStep(DescribeStepArgs args)
		{
			var Binder = args.Binder as PeekMessagesBinder;

			var stepDescription = args.Builder;
			stepDescription.Append(String.Format(R.ActivitySDAzureStoragePeekMessages, Binder.QueueName, Binder.Dataset));
			stepDescription.Append(Utilities.GetSessionString(Binder));
		}

		public override void Run(GenericBinder binder, IContext context)
		{
			var b = (PeekMessagesBinder)binder;
			string queue = b.RQueueName;
			string dataset = b.RDataset;
			var client = StepHelper.Queue(b, context);
			// Unlike GetMessageActivity, no count, visibility timeout or delete flag is passed,
			// and the result is not written to any file.
			context.SetDataset(dataset, StepHelper.Call(() => client.PeekMessages(queue)));
		}
	}
}
