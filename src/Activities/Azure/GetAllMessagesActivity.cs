/*
 * Reads messages from a queue into a dataset and can also save each message as a text file. Run
 * gets the messages through a queue client, passing the visibility timeout converted by
 * StepHelper.Seconds and the delete flag. It stores them as a dataset built by
 * QueueClient.MessagesDataSet. Files are written only when saving is on and the save mode is not
 * Donotsave.
 */
using System;

using AutoMate.Plugins.Azure.Actions;
using AutoMate.Plugins.Azure.Binders.AzureStorage;
using AutoMate.Plugins.Azure.Client;
using AutoMate.Plugins.Azure.HelperClasses;
using System.IO;
using Automate.Plugins.AzureStorage.Client;

using R = AutoMate.Resources.Plugins.Azure.R;


namespace AutoMate.Plugins.Azure.Activities.Azure
{
    [ActivityMetadata(ResourceClass = typeof(R), LabelResource = "ActivityLabelAzureStorgeGetAllMessages", TitleResource = "ActivityTitleAzureStorgeGetAllMessages", CategoryResource = "CategoryQueue", KeywordsResource = "ActivityKeywordsAzureStorgeGetAllMessages", HelpId = 1001218)]
    [Activity(Id = "get_all_message", BelongsTo = typeof(AzureStorageAction), BinderType = typeof(GetAllMessagesBinder))]
    public class GetAllMessagesActivity : ActivityInfo
    {
        public override void DescribeStep(DescribeStepArgs args)
        {
            var binder = args.Binder as GetAllMessagesBinder;
            var builder = args.Builder;

            builder.Append(String.Format(R.ActivitySDAzureStorageGetAllMessages, binder.QueueName, binder.Dataset));
            builder.Append(Utilities.GetSessionString(binder));
        }

        public override void Run(GenericBinder binder, IContext context)
        {
            var b = (GetAllMessagesBinder)binder;
            string queue = b.RQueueName;
            string dataset = b.RDataset;
            var client = StepHelper.Queue(b, context);
            var messages = StepHelper.Call(() => client.GetMessages(queue, 0, StepHelper.Seconds(b.VisibilityTimeout), b.bDelete));
            // The dataset is set before any file is written, so it is filled even if saving fails
            // later.
            context.SetDataset(dataset, QueueClient.MessagesDataSet(messages));
            if (!b.bSaveMessage || b.SaveMode == SaveMode.Donotsave)
                return;
            Directory.CreateDirectory(b.Folder);
            foreach (var message in messages)
            {
                // A file named after the message id; Unique keeps an existing one and numbers the new one.
                string file = Path.Combine(b.Folder, message.Id);
                // Only Unique mode looks for a free name, counting up from 1. With files abc and
                // "abc (1)" already present, message abc is written to "abc (2)". In other modes
                // the loop never runs, and WriteAllText replaces any existing file.
                for (int n = 1; b.SaveMode == SaveMode.Unique && File.Exists(file); n++)
                    file = Path.Combine(b.Folder, string.Format("{0} ({1})", message.Id, n));
                File.WriteAllText(file, message.AsString);
            }
        }
    }
}
