/*
 * Declares access to the namespaces and assembly references used by text expressions. They can be
 * read from an activity's scope, or read from, set on or added to an implementation target.
 * Targets are typed as object, so any implementation object can be passed in, and the Add methods
 * report a bool.
 */
using System.Activities;
using System.Activities.Expressions;
using System.Collections.Generic;

namespace UiPath.Studio.Analyzer.Wrappers
{
    public interface ITextExpressionClassMethods
    {
        IList<string> GetNamespacesInScope(Activity activity);
        IList<AssemblyReference> GetReferencesInScope(Activity activity);
        void SetNamespacesForImplementation(object target, IList<string> namespaces);
        void SetReferencesForImplementation(object target, IList<AssemblyReference> references);
        IList<string> GetNamespacesForImplementation(object target);
        IList<AssemblyReference> GetReferencesForImplementation(object target);
        void UpdateNamespacesAndReferences(object target, object reference);
        void UpdateTargetImplementationWithValuesFromActivityScope(object target, Activity activity);
        bool AddNamespacesForImplementation(object target, IList<string> namespaces);
        /// <summary>
        /// References are added here as strings, while the Set and Get methods for implementations
        /// work with AssemblyReference values.
        /// </summary>
        bool AddReferencesForImplementation(object target, IList<string> references);
    }
}
