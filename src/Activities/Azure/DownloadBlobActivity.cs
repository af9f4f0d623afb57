/*
 * Downloads one blob either to a local file or into a workflow variable. DescribeStep picks its
 * wording by whether File is non-blank, while Run picks its path by the StoreBlob setting. Both
 * paths resolve the container and blob names, get a blob client from StepHelper and call it
 * through StepHelper.Call. In the variable path, context.SetVariable stores the downloaded text.
 */
using System;

using AutoMate.Plugins.Azure.Actions;
using AutoMate.Plugins.Azure.Binders.AzureStorage;
using AutoMate.Plugins.Azure.Client;
using AutoMate.Plugins.Azure.HelperClasses;

using R = AutoMate.Resources.Plugins.Azure.R;


namespace AutoMate.Plugins.Azure.Activities.Azure
{
    [Activity(Id = "download_blob", BelongsTo = typeof(AzureStorageAction), BinderType = typeof(DownloadBlobBinder))]
    [ActivityMetadata(ResourceClass = typeof(R), LabelResource = "ActivityLabelAzureStorgeDownloadBlob", TitleResource = "ActivityTitleAzureStorgeDownloadBlob", CategoryResource = "CategoryBlob", KeywordsResource = "ActivityKeywordsAzureStorgeDownloadBlob", HelpId = 1001215)]
    public class DownloadBlobActivity : ActivityInfo
    {
        public override void DescribeStep(DescribeStepArgs args)
        {
            var binder = args.Binder as DownloadBlobBinder;
            var builder = args.Builder;

            var container = binder.ContainerName;
            var blob = binder.BlobName;

            // A File that holds only whitespace counts as blank here, so the description uses the
            // variable wording.
            if (!string.IsNullOrWhiteSpace(binder.File))
            {
                builder.Append(String.Format(R.ActivitySDAzureStorageDownloadBlob, blob, container, binder.File));
            }
            else
            {
                builder.Append(String.Format(R.ActivitySDAzureStorageDownloadBlobIntoVariable, blob, container, binder.ResultVariable));
            }
            
            builder.Append(Utilities.GetSessionString(binder));

        }

        public override void Run(GenericBinder binder, IContext context)
        {
            var b = (DownloadBlobBinder)binder;
            string container = b.RContainerName;
            string blob = b.RBlobName;
            if (b.StoreBlob == StoreBlob.File)
            {
                // RequireNoFile runs before StepHelper.Blob, so its check of the target file
                // against the Overwrite flag happens before any client is made.
                StepHelper.RequireNoFile(b.File, b.bOverwrite);
                var client = StepHelper.Blob(b, context);
                StepHelper.Call(() => client.DownloadBlob(container, blob, b.File));
            }
            else
            {
                var client = StepHelper.Blob(b, context);
                // The call's result goes straight into ResultVariable, and this path uses the
                // variable name without the R prefix.
                context.SetVariable(b.ResultVariable, StepHelper.Call(() => client.DownloadBlobText(container, blob)));
            }
        }
    }
}
