/*
 * Deletes a queue by name through the session's queue client. The step text shows the queue and
 * the session.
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
	   HelpId = 1001213,

	   LabelResource = "ActivityLabelAzureStorgeDeleteQueue",
	   TitleResource = "ActivityTitleAzureStorgeDeleteQueue",

	   CategoryResource = "CategoryQueue",

	   KeywordsResource = "ActivityKeywordsAzureStorgeDeleteQueue")]
	[Activity(
		Id = "delete_queue",
		BelongsTo = typeof(AzureStorageAction),
		BinderType = typeof(DeleteQueueBinder)
	)]
	public class DeleteQueueActivity : ActivityInfo
	{
		public override void DescribeStep(DescribeStepArgs args)
		{
			var Binder = args.Binder as DeleteQueueBinder;

			var stepDescription = args.Builder;
			stepDescription.Append(String.Format(R.ActivitySDAzureStorageDeleteQueue, Binder.QueueName));
			stepDescription.Append(Utilities.GetSessionString(Binder));
		}

		public override void Run(GenericBinder binder, IContext context)
		{
			var b = (DeleteQueueBinder)binder;
			string queue = b.RQueueName;
			var client = StepHelper.Queue(b, context);
			// Unlike CreateQueueActivity, there is no name check and no test of a return value;
			// the call's result is not read.
			StepHelper.Call(() => client.DeleteQueue(queue));
		}
	}
}
