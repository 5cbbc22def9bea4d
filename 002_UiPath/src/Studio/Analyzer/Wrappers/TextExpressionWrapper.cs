/*
 * Forwards to the static TextExpression API of Windows Workflow, so that the namespaces and
 * assembly references of an activity scope or an implementation object can be read and changed
 * through an instance interface. The Set methods copy new values into the list the target already
 * holds rather than giving it a new list. The Update methods copy settings from another
 * implementation or from an activity's scope. The Add methods merge in only the entries the target
 * lacks and report whether anything was added.
 */
using System.Activities;
using System.Activities.Expressions;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Diagnostics.CodeAnalysis;
using UiPath.Shared.Extensions;

namespace UiPath.Studio.Analyzer.Wrappers
{
    [ExcludeFromCodeCoverage]
    public sealed class TextExpressionWrapper : ITextExpressionClassMethods
    {
        public IList<string> GetNamespacesInScope(Activity activity)
        {
            return TextExpression.GetNamespacesInScope(activity);
        }

        public IList<AssemblyReference> GetReferencesInScope(Activity activity)
        {
            return TextExpression.GetReferencesInScope(activity);
        }

        public IList<string> GetNamespacesForImplementation(object target)
        {
            return TextExpression.GetNamespacesForImplementation(target);
        }

        public IList<AssemblyReference> GetReferencesForImplementation(object target)
        {
            return TextExpression.GetReferencesForImplementation(target);
        }

        public void SetNamespacesForImplementation(object target, IList<string> namespaces)
        {
            TextExpression.SetNamespacesForImplementation(target, WithSameReference(GetNamespacesForImplementation(target), namespaces));
        }

        public void SetReferencesForImplementation(object target, IList<AssemblyReference> references)
        {
            TextExpression.SetReferencesForImplementation(target, WithSameReference(GetReferencesForImplementation(target), references));
        }

        public void UpdateNamespacesAndReferences(object target, object reference)
        {
            SetReferencesForImplementation(target, GetReferencesForImplementation(reference));
            SetNamespacesForImplementation(target, GetNamespacesForImplementation(reference));
        }

        public void UpdateTargetImplementationWithValuesFromActivityScope(object target, Activity activity)
        {
            // Unlike the Set methods, these calls hand the target the scope lists themselves
            // instead of copying into its existing lists.
            TextExpression.SetReferencesForImplementation(target, GetReferencesInScope(activity));
            TextExpression.SetNamespacesForImplementation(target, GetNamespacesInScope(activity));
        }

        public bool AddNamespacesForImplementation(object target, IList<string> namespaces)
        {
            // A null target, or a null or empty list, leaves the target unchanged and returns
            // false.
            if (target is null || namespaces is null || !namespaces.Any())
            {
                return false;
            }

            var targetNamespaces = TextExpression.GetNamespacesForImplementation(target);
            // Empty strings are dropped, and Except removes names already on the target as well as
            // repeats in the input; for example, target [System] with input [System, "", Linq,
            // Linq] gives [Linq], so the target becomes [System, Linq] and the method returns
            // true.
            var newNamespaces = namespaces.Where(n => !string.IsNullOrEmpty(n)).Except(targetNamespaces);

            if (newNamespaces.Any())
            {
                targetNamespaces.AddRange(newNamespaces);
                TextExpression.SetNamespacesForImplementation(target, targetNamespaces);
                return true;
            }

            return false;
        }

        public bool AddReferencesForImplementation(object target, IList<string> references)
        {
            if (target is null || references is null || !references.Any())
            {
                return false;
            }

            var targetReferences = TextExpression.GetReferencesForImplementation(target);

            // Matching is by simple assembly name with ordinal, case-sensitive comparison; each
            // remaining name becomes an AssemblyName and is cast to AssemblyReference.
            var newReferences = references
                .Where(r => !string.IsNullOrEmpty(r))
                .Except(targetReferences.Select(asmRef => asmRef.AssemblyName.Name))
                .Select(r => (AssemblyReference)new AssemblyName(r));

            if (newReferences.Any())
            {
                targetReferences.AddRange(newReferences);
                TextExpression.SetReferencesForImplementation(target, targetReferences);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Makes the reference list hold exactly the values while keeping the same list object; for
        /// example, reference [A, B] with values [C] becomes that same object holding [C]. The
        /// identity check matters because clearing a list that is also the values list would empty
        /// the source before anything is copied.
        /// </summary>
        private static IList<T> WithSameReference<T>(IList<T> reference, IList<T> values)
        {
            if (reference == values)
            {
                return reference;
            }

            reference.Clear();

            foreach (var value in values)
            {
                reference.Add(value);
            }

            return reference;
        }
    }
}
