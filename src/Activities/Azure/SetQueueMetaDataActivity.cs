/*
 * Sets a queue's metadata through the session's queue client, converting the binder's metadata and
 * passing its clear flag.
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
	   HelpId = 1001232,

	   LabelResource = "ActivityLabelAzureStorgeSetQueueMetaData",
	   TitleResource = "ActivityTitleAzureStorgeSetQueueMetaData",

	   CategoryResource = "CategoryQueue",

	   KeywordsResource = "ActivityKeywordsAzureStorgeSetQueueMetaData")]
	[Activity(
		Id = "set_queue_metadata",
		BelongsTo = typeof(AzureStorageAction),
		BinderType = typeof(SetQueueMetaDataBinder)
	)]
	public class SetQueueMetaDataActivity : ActivityInfo
	{
		public override void DescribeStep(DescribeStepArgs args)
		{
			var Binder = args.Binder as SetQueueMetaDataBinder;

			var stepDescription = args.Builder;
			stepDescription.Append(String.Format(R.ActivitySDAzureStorageSetQueueMetadata, Binder.QueueName));
			stepDescription.Append(Utilities.GetSessionString(Binder));
		}

		public override void Run(GenericBinder binder, IContext context)
		{
			var b = (SetQueueMetaDataBinder)binder;
			string queue = b.RQueueName;
			var client = StepHelper.Queue(b, context);
			// Metadata is converted by StepHelper.ToCollection, and bClearMetadata is passed as
			// the third argument of the same call.
			StepHelper.Call(() => client.SetQueueMetadata(queue, StepHelper.ToCollection(b.Metadata), b.bClearMetadata));
		}
	}
}
