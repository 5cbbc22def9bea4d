/*
 * Helpers that turn Workflow Foundation expressions and types into the text stored in workflow
 * models.
 */
using System;
using System.Activities;
using System.Activities.Expressions;
using System.Linq;
using UiPath.Studio.DataBaseServer.Shared.Models.Workflow;
using UiPath.Studio.Shared;

namespace UiPath.Studio.DataBaseServer.Services.Workflow.Parser
{
    internal static class ParserUtils
    {
        private static readonly Type StringType = typeof(string);

        /// <summary>
        /// Null gives null. Text expressions return their source text. Other string-typed
        /// expressions return ToString passed through WrapInDoubleQuotes, and the rest return
        /// ToString as is.
        /// </summary>
        public static string GetExpression(ActivityWithResult expression)
        {
            if (expression == null)
            {
                return null;
            }

            if (expression is ITextExpression textExpression)
            {
                return textExpression.ExpressionText;
            }

            if (expression.ResultType == StringType)
            {
                return expression.ToString().WrapInDoubleQuotes();
            }

            return expression.ToString();
        }

        /// <summary>
        /// Non-generic types return their own assembly-qualified name. Generic ones return that of
        /// their first type argument, e.g. InArgument&lt;string&gt; gives String, and
        /// Dictionary&lt;string, int&gt; also gives String.
        /// </summary>
        public static string GetUnderlyingTypeAssemblyQualifiedName(Type type)
        {
            if (!type.IsGenericType)
                return type.AssemblyQualifiedName;

            var genericArguments = type.GetGenericArguments();

            if (genericArguments == null)
                return null;

            var firstArgument = genericArguments.FirstOrDefault();

            return firstArgument?.AssemblyQualifiedName;
        }

        /// <summary>
        /// Null in gives null out. A passed displayName overrides the expression's own, and Type is
        /// the expression's result type.
        /// </summary>
        public static MemberModel ParseExpression(ActivityWithResult expression, string displayName = null)
        {
            if (expression == null)
            {
                return null;
            }

            return new MemberModel
            {
                Type = expression.ResultType.AssemblyQualifiedName,
                DisplayName = displayName ?? expression.DisplayName,
                DefinedExpression = GetExpression(expression)
            };
        }
    }
}
