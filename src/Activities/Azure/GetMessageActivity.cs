/*
 * Takes one message from a queue into a dataset and, if a file path is given, writes that
 * message's text to the file. The file check, the read and the write happen in that order.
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
	using System.IO;
	using Automate.Plugins.AzureStorage.Client;

	[ActivityMetadata(
	   ResourceClass = typeof(R),
	   HelpId = 1001220,

	   LabelResource = "ActivityLabelAzureStorgeGetMessage",
	   TitleResource = "ActivityTitleAzureStorgeGetMessage",

	   CategoryResource = "CategoryQueue",

	   KeywordsResource = "ActivityKeywordsAzureStorgeGetMessage")]
	[Activity(
		Id = "get_message",
		BelongsTo = typeof(AzureStorageAction),
		BinderType = typeof(GetMessageBinder)
	)]
	public class GetMessageActivity : ActivityInfo
	{
		public override void DescribeStep(DescribeStepArgs args)
		{
			var Binder = args.Binder as GetMessageBinder;

			var stepDescription = args.Builder;
			stepDescription.Append(String.Format(R.ActivitySDAzureStorageGetMessage, Binder.QueueName, Binder.Dataset));
			stepDescription.Append(Utilities.GetSessionString(Binder));
		}

		public override void Run(GenericBinder binder, IContext context)
		{
			var b = (GetMessageBinder)binder;
			string queue = b.RQueueName;
			string dataset = b.RDataset;
			bool toFile = !string.IsNullOrWhiteSpace(b.File);
			// Checked before the read, so a message is not taken for a file that cannot be written.
			if (toFile)
				StepHelper.RequireNoFile(b.File, b.bOverwrite);
			var client = StepHelper.Queue(b, context);
			// Requests a count of 1. VisibilityTimeout is converted by StepHelper.Seconds, and
			// bDelete is passed as given.
			var messages = StepHelper.Call(() => client.GetMessages(queue, 1, StepHelper.Seconds(b.VisibilityTimeout), b.bDelete));
			// The dataset is set even when no message comes back.
			context.SetDataset(dataset, QueueClient.MessagesDataSet(messages));
			// With an empty result nothing is written, so the file is left as it was. Otherwise
			// File.WriteAllText replaces the file's contents with the first message's AsString.
			if (toFile && messages.Count > 0)
				File.WriteAllText(b.File, messages[0].AsString);
		}
	}
}
