/*
 * Provides an object library that does nothing. Design-time enforcement reports false,
 * registrations and event subscriptions are dropped, and dialogs or edit requests complete at once
 * without showing anything. ObjectLibraryNoOp creates a new content or object operations instance
 * on every property read. Those instances hold no state, so a fresh one behaves the same as the
 * last.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.Studio.Activities.Api.ObjectLibrary;

namespace UiPath.Studio.Analyzer.AssemblyLoading
{
    internal class ObjectLibraryNoOp : ILibraryService
    {
        public IContentOperations Content => new ContentOperationsNoOp();
        public IObjectOperations Objects => new ObjectOperationsNoOp();
        public bool DesignTimeEnforced => false;
    }

    internal class ContentOperationsNoOp : IContentOperations
    {
        public void RegisterContent(Action<IContentDescription> setter)
        {
        }

        public void RegisterObjectSelection(Action<IObjectSelectionDescription> setter)
        {
        }
    }

    internal class ObjectOperationsNoOp : IObjectOperations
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

        /// <summary>
        /// Completes at once with null, meaning no create criteria were chosen, and the criteria
        /// setter is never called.
        /// </summary>
        public Task<IObjectCreateCriteria?> ShowCreateWindow(Action<IObjectCreateCriteria> criteriaSetter)
        {
            return Task.FromResult<IObjectCreateCriteria?>(null);
        }

        /// <summary>
        /// Returns null rather than a disposable scope, so any caller that disposes the result
        /// needs a null check.
        /// </summary>
        public IDisposable? BeginEdit(string sourceId, IReadOnlyList<string> objectReferences)
        {
            return null;
        }

        /// <summary>
        /// Like BeginEdit, completes at once with null: there is no edit to end.
        /// </summary>
        public Task<IDisposable?> BeginEditAsync(string sourceId, IReadOnlyList<string> objectReferences)
        {
            return Task.FromResult<IDisposable?>(null);
        }

        public void Focus(string sourceId, string objectReference)
        {
        }

        /// <summary>
        /// Completes synchronously with false, not null, because the body never awaits.
        /// </summary>
        public async Task<bool?> ShowReuseObjectDialog(string objectReference, bool addingToLibrary)
        {
            return false;
        }

        public async Task<bool?> ShowEditLinkedObjectDialog(string objectReference, bool isReindicating)
        {
            return false;
        }
    }
}
