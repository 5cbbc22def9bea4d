/*
 * Turns workflow arguments into ArgumentModel lists from three sources: a delegate's
 * DelegateInArgument properties, a DynamicActivity's declared properties, and a single activity
 * property holding either one Argument or a string-keyed dictionary of Arguments. Each path uses
 * ParserUtils to reduce generic types to their first type argument and to render expressions as
 * text. Direction is derived from the argument's type through SetArgumentDirection.
 * CreateArgumentModel serves both the single-argument and dictionary paths. The class keeps no
 * per-call state, only cached Type objects.
 */
using System;
using System.Activities;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using UiPath.Studio.DataBaseServer.Shared.Models.Workflow;

namespace UiPath.Studio.DataBaseServer.Services.Workflow.Parser
{
    internal class ArgumentsParser
    {
        /// <summary>
        /// These are the non-generic bases, so the IsAssignableFrom checks below match every
        /// InArgument&lt;T&gt; and OutArgument&lt;T&gt;.
        /// </summary>
        private static readonly Type ArgumentType = typeof(Argument);
        private static readonly Type InArgumentType = typeof(InArgument);
        private static readonly Type OutArgumentType = typeof(OutArgument);

        /// <summary>
        /// Reads each property of the delegate through TypeDescriptor and keeps only those whose
        /// current value is a DelegateInArgument, all marked In. Null values and other value types,
        /// such as DelegateOutArgument, are skipped.
        /// </summary>
        public List<ArgumentModel> ExtractDelegateInArguments(ActivityDelegate activityDelegate)
        {
            var unresolvedArgs = new List<ArgumentModel>();

            var propertyDescriptors = TypeDescriptor.GetProperties(activityDelegate.GetType());
            foreach (PropertyDescriptor propertyDescriptor in propertyDescriptors)
            {
                if (propertyDescriptor.GetValue(activityDelegate) is DelegateInArgument arg)
                {
                    var model = new ArgumentModel
                    {
                        DisplayName = arg.Name,

                        Type = ParserUtils.GetUnderlyingTypeAssemblyQualifiedName(arg.Type),

                        Direction = Analyzer.Models.ArgumentDirection.In,
                    };

                    unresolvedArgs.Add(model);
                }
            }

            return unresolvedArgs;
        }

        /// <summary>
        /// Lists every DynamicActivity property. Argument properties take their direction from
        /// their type and their expression as default. Plain properties get direction None and
        /// their value as text.
        /// </summary>
        public List<ArgumentModel> GetWorkflowArguments(DynamicActivity activity)
        {
            var unresolvedArgs = new List<ArgumentModel>();

            foreach (var property in activity.Properties)
            {
                var argModel = new ArgumentModel
                {
                    DisplayName = property.Name,
                    Type = ParserUtils.GetUnderlyingTypeAssemblyQualifiedName(property.Type),
                };

                // IsSubclassOf excludes Argument itself but matches InArgument<T>, OutArgument<T>
                // and InOutArgument<T>; Type above is then their T, e.g. InArgument<int> gives the
                // Int32 name.
                if (property.Type.IsSubclassOf(ArgumentType))
                {
                    // Default value is the expression's text, as for variables, or null when no value
                    // or expression is set.
                    argModel.DefaultValue = ParserUtils.GetExpression((property.Value as Argument)?.Expression);
                    SetArgumentDirection(property.Type, argModel);
                }
                else
                {
                    argModel.Direction = Analyzer.Models.ArgumentDirection.None;

                    // A null value stays null. Otherwise the text is unescaped and stripped of
                    // quotes, e.g. %22abc%22 becomes "abc" and then abc. Trim removes every
                    // leading and trailing quote, not just one pair.
                    var textValue = property.Value?.ToString();
                    if (textValue != null)
                    {
                        textValue = Uri.UnescapeDataString(textValue);
                        textValue = textValue.Trim('"');
                    }

                    argModel.DefaultValue = textValue;
                }

                unresolvedArgs.Add(argModel);
            }

            return unresolvedArgs;
        }

        /// <summary>
        /// Tries the single-argument reading first, then the dictionary reading. When both fail it
        /// returns false, with outputList left null by TryParseArgumentDictionary.
        /// </summary>
        public bool TryParseArguments(PropertyDescriptor propertyDescriptor, object target,
            out IReadOnlyCollection<ArgumentModel> outputList)
        {
            if (TryParseArgument(propertyDescriptor, target, out var result))
            {
                outputList = new[] { result };
                return true;
            }

            if (TryParseArgumentDictionary(propertyDescriptor, target, out outputList))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// The In check runs before the Out check. Any other type, such as InOutArgument&lt;T&gt;,
        /// falls through to InOut. Callers pass only Argument-derived types.
        /// </summary>
        private static void SetArgumentDirection(Type propType, ArgumentModel argModel)
        {
            if (InArgumentType.IsAssignableFrom(propType))
            {
                argModel.Direction = Analyzer.Models.ArgumentDirection.In;
                return;
            }

            if (OutArgumentType.IsAssignableFrom(propType))
            {
                argModel.Direction = Analyzer.Models.ArgumentDirection.Out;
                return;
            }

            argModel.Direction = Analyzer.Models.ArgumentDirection.InOut;
        }

        /// <summary>
        /// Name stays null for dictionary entries, whose key becomes the display name instead.
        /// HasLiteralExpression is true only when an expression exists and is not a text
        /// expression. A null argument gives a null DefinedExpression and false.
        /// </summary>
        private ArgumentModel CreateArgumentModel(Type argumentType, string displayName, Argument argument, string name = null)
        {
            var newArgument = new ArgumentModel
            {
                DisplayName = displayName,
                Name = name,
                Type = ParserUtils.GetUnderlyingTypeAssemblyQualifiedName(argumentType),
                DefinedExpression = ParserUtils.GetExpression(argument?.Expression),
                HasLiteralExpression = argument?.Expression is not null and not System.Activities.Expressions.ITextExpression
            };

            SetArgumentDirection(argumentType, newArgument);

            return newArgument;
        }

        private bool TryParseArgument(PropertyDescriptor propertyDescriptor, object target, out ArgumentModel argumentModel)
        {
            // Only properties declared as Argument or a derived type qualify. A null value still
            // yields a model, just with no expression.
            if (!ArgumentType.IsAssignableFrom(propertyDescriptor.PropertyType))
            {
                argumentModel = null;
                return false;
            }

            var argumentType = propertyDescriptor.PropertyType;
            var argumentIdentifier = propertyDescriptor.Name;
            var displayName = propertyDescriptor.DisplayName;
            var argumentValue = propertyDescriptor.GetValue(target) as Argument;
            argumentModel = CreateArgumentModel(argumentType, displayName, argumentValue, argumentIdentifier);
            return true;
        }

        private bool TryParseArgumentDictionary(PropertyDescriptor propertyDescriptor, object target, out IReadOnlyCollection<ArgumentModel> outputList)
        {
            outputList = null;

            var dictType = propertyDescriptor.PropertyType;

            // A shape check on the declared type: exactly two generic arguments and enumerable, as
            // with Dictionary<string, InArgument>. The entries themselves are checked one by one
            // below.
            if (dictType.GenericTypeArguments.Length != 2 || !typeof(IEnumerable).IsAssignableFrom(dictType))
            {
                return false;
            }

            var dictionary = propertyDescriptor.GetValue(target) as IEnumerable;

            // A null dictionary counts as no match. An empty dictionary returns true with an empty
            // list.
            if (dictionary == null)
            {
                return false;
            }

            var result = new List<ArgumentModel>();

            foreach (var item in dictionary)
            {
                var itemType = item.GetType();

                // Each entry must look like KeyValuePair<string, T> with T derived from Argument.
                // One bad entry rejects the whole property, discards the models already built and
                // leaves outputList null.
                if (itemType.GenericTypeArguments.Length != 2 ||
                    itemType.GenericTypeArguments[0] != typeof(string) ||
                    !typeof(Argument).IsAssignableFrom(itemType.GenericTypeArguments[1]))
                {
                    return false;
                }

                var keyProperty = itemType.GetProperty("Key"); // property of KeyValuePair
                if (keyProperty == null)
                {
                    return false;
                }

                var valueProperty = itemType.GetProperty("Value"); // property of KeyValuePair
                if (valueProperty == null)
                {
                    return false;
                }

                var argumentDictionaryKeyValue = keyProperty.GetValue(item) as string;
                var argumentDictionaryValueValue = valueProperty.GetValue(item) as Argument;
                // Direction comes from the runtime type of the value, or from the dictionary's
                // declared value type when the entry holds no value.
                Type argumentDictionaryValueType = argumentDictionaryValueValue?.GetType() ?? itemType.GenericTypeArguments[1];

                // For example, key "x" holding an InArgument<int> gives DisplayName x, the Int32
                // type name and direction In.
                var argumentModel = CreateArgumentModel(argumentDictionaryValueType, argumentDictionaryKeyValue, argumentDictionaryValueValue);
                result.Add(argumentModel);
            }

            outputList = result;

            return true;
        }
    }
}
