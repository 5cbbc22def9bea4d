/*
 * Object operations for the analyzer, where nothing is shown or edited. Void members return at
 * once. The create and edit methods complete with null. Both dialog methods report false, so
 * callers see each request as declined.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.Studio.Activities.Api.ObjectLibrary;

namespace UiPath.Workflow.Analyzer.ObjectBrowser.Services;

internal sealed class ObjectOperationsNoOp : IObjectOperations
{
    public void InvokeOnEndDrag(Action handler)
    {
    }

    public void InvokeOnSourcesChanged(Action<ISourcesChangedArgs> handler)
    {
    }

    public void InvokeOnBeginDrag(Action<IObjectDragArgs> handler)
    {
    }

    public void NotifyObjectChanged(string sourceId, string objectReference)
    {
    }

    public void NotifyObjectContentChanged(string objectReference)
    {
    }

    public Task<IObjectCreateCriteria> ShowCreateWindow(Action<IObjectCreateCriteria> criteriaSetter) 
        => Task.FromResult(default(IObjectCreateCriteria));

    /// <summary>
    /// Returns null instead of a disposable. C# allows a using statement over null, so no cleanup
    /// runs.
    /// </summary>
    public IDisposable BeginEdit(string sourceId, IReadOnlyList<string> objectReferences) => null;

    public Task<IDisposable> BeginEditAsync(string sourceId, IReadOnlyList<string> objectReferences) =>
        Task.FromResult(default(IDisposable));

    public void Focus(string sourceId, string objectReference)
    {
    }

    public async Task<bool?> ShowReuseObjectDialog(String objectReference, Boolean addingToLibrary) => false;

    public async Task<bool?> ShowEditLinkedObjectDialog(string objectReference, bool isReindicating) => false;
}
