/*
 * Resolves the root activity of a DynamicActivity workflow: it first tries to cache the workflow's
 * metadata, ignoring any failure, then runs WorkflowInspectionServices.Resolve through a metadata
 * helper and waits synchronously for the result.
 */
using System;
using System.Activities;
using System.Activities.Statements;
using System.Activities.XamlIntegration;
using System.Xaml;
using UiPath.Studio.DataBaseServer.Services.Workflow.Interfaces;
using UiPath.Studio.DataBaseServer.NetFramework.Workflow;

namespace UiPath.Studio.DataBaseServer.NetFramework.Parser
{
    internal sealed class DbNetFrameworkParserBehavior : NetFrameworkParserBehavior, IDbWorkflowParserBehavior
    {
        public Activity GetRootActivity(DynamicActivity workflow)
        {
            try
            {
                WorkflowInspectionServices.CacheMetadata(workflow);
            }
            catch (Exception)
            {
                //We don't care if this fails at this stage, we just don't want to use a cached workflow inspection result
            }

            var metadataUtils = new UiPath.Studio.Workflow.Shared.Utilities.MetadataUtils(new UiPath.Studio.Workflow.Shared.Services.MemoryWatchdog(new UiPath.Studio.Workflow.Shared.Services.DeviceMemoryInfo()), new[] { typeof(XamlObjectWriterException) }, null);

            Activity rootActivity = null;
            // Blocking on the helper's task keeps this method synchronous; rootActivity stays null
            // unless the lambda assigns it, and that null is then what the caller receives.
            metadataUtils.ExecuteWithMetadataStoreExceptionRetryAsync(() => rootActivity = WorkflowInspectionServices.Resolve(workflow, "1.1"), true, 5, 1000).GetAwaiter().GetResult();;
            return rootActivity;
        }
    }
}
