/*
 * Renames a blob, which may also move it into another container. Run resolves all four names, gets
 * a blob client from StepHelper and calls RenameBlob through StepHelper.Call with the
 * snapshot-deletion option. GetStepDescription builds the text from stored parameters using the
 * Parameters keys, and DescribeStep builds it from the binder. Both pass source blob, source
 * container, destination blob and destination container, in that order, to the same resource
 * string.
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
    [ActivityMetadata(ResourceClass = typeof(R), LabelResource = "ActivityLabelAzureStorgeRenameBlob", TitleResource = "ActivityTitleAzureStorgeRenameBlob", CategoryResource = "CategoryBlob", KeywordsResource = "ActivityKeywordsAzureStorgeRenameBlob", HelpId = 1001230)]
    [Activity(Id = "rename_blob", BelongsTo = typeof(AzureStorageAction), BinderType = typeof(RenameBlobBinder))]
    public class RenameBlobActivity : ActivityInfo
    {
        public override string GetStepDescription(AmlParam p)
        { 
            var res = new StringBuilder();
            // This argument order must match the placeholders of ActivitySDAzureStorageRenameBlob
            // and the order DescribeStep uses, or the two descriptions will disagree.
            res.Append(String.Format(R.ActivitySDAzureStorageRenameBlob, 
                p.GetString(Parameters.ParamSourceBlob), p.GetString(Parameters.ParamSourceContainer),
                p.GetString(Parameters.ParamDestinationBlob), p.GetString(Parameters.ParamDestinationContainer)));
            res.Append(Utilities.GetSessionString(p, Action));
            return res.ToString();
        }

        public override void DescribeStep(DescribeStepArgs args)
        {
            var binder = args.Binder as RenameBlobBinder;
            var builder = args.Builder;

            
            builder.Append(String.Format(R.ActivitySDAzureStorageRenameBlob, binder.SourceBlob, binder.SourceContainer, binder.DestinationBlob, binder.DestinationContainer));    
            builder.Append(Utilities.GetSessionString(binder));
        }

        public override void Run(GenericBinder binder, IContext context)
        {
            var b = (RenameBlobBinder)binder;
            string sourceContainer = b.RSourceContainer;
            string sourceBlob = b.RSourceBlob;
            string destinationContainer = b.RDestinationContainer;
            string destinationBlob = b.RDestinationBlob;
            var client = StepHelper.Blob(b, context);
            // DeleteSnapshotOption is the only value passed without resolution, and the client
            // decides how it applies to the source blob's snapshots.
            StepHelper.Call(() => client.RenameBlob(sourceContainer, sourceBlob, destinationContainer, destinationBlob, b.DeleteSnapshotOption));
        }
    }
}
