/*
 * Takes a snapshot of one blob. Run resolves the container and blob names, gets a blob client from
 * StepHelper and calls SnapShotBlob through StepHelper.Call. DescribeStep shows the blob and
 * container names with the session text.
 */
using System;

using AutoMate.Plugins.Azure.Actions;
using AutoMate.Plugins.Azure.Binders.AzureStorage;
using AutoMate.Plugins.Azure.Client;
using AutoMate.Plugins.Azure.HelperClasses;

using R = AutoMate.Resources.Plugins.Azure.R;


namespace AutoMate.Plugins.Azure.Activities.Azure
{
    [ActivityMetadata(ResourceClass = typeof(R), LabelResource = "ActivityLabelAzureStorgeSnapshotBlob", TitleResource = "ActivityTitleAzureStorgeSnapshotBlob", CategoryResource = "CategoryBlob", KeywordsResource = "ActivityKeywordsAzureStorgeSnapshotBlob", HelpId = 1001203)]
    [Activity(Id = "snapshot_blob", BelongsTo = typeof(AzureStorageAction), BinderType = typeof(SnapshotBlobBinder))]
    public class SnapshotBlobActivity : ActivityInfo
    {
        public override void DescribeStep(DescribeStepArgs args)
        {
            var binder = args.Binder as SnapshotBlobBinder;
            var builder = args.Builder;

            // The blob name is format argument 0 and the container is argument 1.
            builder.Append(String.Format(R.ActivitySDAzureStorageSnapshotBlob, binder.BlobName, binder.ContainerName));
            builder.Append(Utilities.GetSessionString(binder));


        }

        public override void Run(GenericBinder binder, IContext context)
        {
            var b = (SnapshotBlobBinder)binder;
            string container = b.RContainerName;
            string blob = b.RBlobName;
            var client = StepHelper.Blob(b, context);
            // The result of the call is dropped, so the workflow sees only success or an
            // exception.
            StepHelper.Call(() => client.SnapShotBlob(container, blob));
        }
    }
}
