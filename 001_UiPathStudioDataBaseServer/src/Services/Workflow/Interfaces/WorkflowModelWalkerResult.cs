/*
 * Collects what a workflow model walk finds: file, object, activity, variable and storage
 * references, sync objects, and package binding references keyed by string. Every collection
 * starts empty, so consumers can add to it or read it without null checks.
 */
using System.Collections.Generic;
using UiPath.Studio.DataBaseServer.Shared.Models.JobArgs;

namespace UiPath.Studio.DataBaseServer.Services.Workflow.Interfaces
{
    public sealed class WorkflowModelWalkerResult
    {
        public List<FileReference> FileReferences { get; set; } = new();

        public List<ObjectReference> ObjectReferences { get; set; } = new();

        public List<SyncObject> SyncObjects { get; set; } = new();

        public List<ActivityReference> ActivityReferences { get; set; } = new();

        public List<VariableReference> VariableReferences { get; set; } = new();

        public List<StorageReference> StorageReferences { get; set; } = new();

        public Dictionary<string, PackageBindingReference> PackageBindingReferences { get; set; } = new();
    }
}
