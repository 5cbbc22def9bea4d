/*
 * Builds an analyzer model tree from a loaded workflow whose root is a DynamicActivity. The root's
 * arguments and imported namespaces are read first; then the implementation is resolved and walked
 * recursively from its body. ParseActivity reads every activity's properties through
 * TypeDescriptor and sorts them into children, variables, arguments and plain properties. It hands
 * Flowchart, StateMachine, TryCatch, If, Switch<T> and Pick to dedicated builders, which call back
 * into ParseActivity for nested activities. An ActivityContext carries the workflow arguments,
 * in-scope variables and project down the tree. One visited dictionary, shared across a parse,
 * maps each flow node and state to a single model so cyclic graphs terminate.
 */
using System;
using System.Activities;
using System.Activities.Expressions;
using System.Activities.Statements;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xaml;
using ReflectionMagic;
using UiPath.Studio.Shared;
using UiPath.Studio.Shared.Utilities;
using UiPath.Studio.Analyzer.Extensions;
using UiPath.Studio.Analyzer.ModelImpl;
using UiPath.Studio.Analyzer.Models;
using UiPath.Studio.Analyzer.ModelImpl.Activity;
using UiPath.Studio.Analyzer.Workflow.Interfaces;
using ContentPropertyAttribute = System.Windows.Markup.ContentPropertyAttribute;
using TryCatch = System.Activities.Statements.TryCatch;
using Variable = System.Activities.Variable;
using ActivityContext = UiPath.Studio.Analyzer.ModelImpl.ActivityContext;
using ArgumentDirection = UiPath.Studio.Analyzer.Models.ArgumentDirection;

using System.IO.Abstractions;

namespace UiPath.Studio.Analyzer.Workflow
{
    /// <summary>
    /// Holds no per-parse state in fields; the visited map and contexts are created inside Parse
    /// and passed down explicitly, so one instance can parse many files in turn.
    /// </summary>
    internal class WorkflowParser : IParser
    {
        /// <summary>
        /// Kept as the open generic definition because Switch&lt;T&gt; is closed over each switch's
        /// expression type, so it can only be matched through GetGenericTypeDefinition.
        /// </summary>
        private static readonly Type SwitchType = typeof(Switch<>);
        /// <summary>
        /// A property whose converter derives from this type is expanded into its own
        /// sub-properties by ParsePropertyModel instead of being reduced to a ToString value.
        /// </summary>
        private static readonly Type ExpandableObjectConverterType = typeof(ExpandableObjectConverter);
        private static readonly Type ArgumentType = typeof(Argument);
        private static readonly Type InArgumentType = typeof(InArgument);
        private static readonly Type OutArgumentType = typeof(OutArgument);
        private static readonly Type StringType = typeof(string);
        /// <summary>
        /// A single Activity-valued property with this name is treated as a child activity even
        /// when the type declares no ContentProperty attribute.
        /// </summary>
        private const string BodyPropertyActivityName = "Body";
        /// <summary>
        /// Used only to strip the extension from the loaded file name for the model's display name.
        /// </summary>
        private readonly IFileSystem _fileSystem;

        public WorkflowParser(IFileSystem fileSystem)
        {
            _fileSystem = fileSystem;
        }

        /// <summary>
        /// Returns a ParserResult whose WorkflowModel is always populated with name, project and
        /// path. HasErrors is cleared only on the two paths that finish: a root with no
        /// implementation, or a completed walk. Every failure path leaves it true and adds a
        /// localized message.
        /// </summary>
        public ParserResult Parse(LoadFileResult loadFileResult, IProjectSummary project, CancellationToken cancellationToken)
        {
            var activity = loadFileResult.RootActivity;
            var workflowModel = new WorkflowModel
            {
                DisplayName = _fileSystem.Path.GetFileNameWithoutExtension(loadFileResult.FileName),
                Project = project,
                RelativePath = loadFileResult.FileName
            };
            // Starting with HasErrors set means each early return below reports failure without
            // having to set the flag itself.
            var parserResult = new ParserResult
            {
                HasErrors = true,
                WorkflowModel = workflowModel,
            };

            // Arguments and namespaces are read even when the root has no implementation, so an
            // empty workflow still exposes its signature.
            if (activity != null)
            {
                workflowModel.Arguments = GetWorkflowArguments(activity);
                workflowModel.ImportedNamespaces = TextExpression.GetNamespacesForImplementation(activity).ToList();
            }

            // A null root or a root without implementation counts as success: the model keeps its
            // arguments (if any) but has no Root.
            if (activity?.Implementation == null)
            {
                parserResult.HasErrors = false;
                return parserResult;
            }

            try
            {
                WorkflowInspectionServices.CacheMetadata(activity);
            }
            catch (Exception)
            {
                // some activities cannot handle this so we proceed to Resolve anyway
            }

            Activity root = null;
            try
            {
                // Looks up the activity with id 1.1 under the DynamicActivity; that resolved
                // activity, not the DynamicActivity itself, becomes the root of the model tree.
                root = WorkflowInspectionServices.Resolve(activity, "1.1");
            }
            catch (XamlObjectWriterException)
            {
                parserResult.Messages.Add(string.Format(LocalizationResources.strings.FileLoadError, loadFileResult.FileName));
                return parserResult;
            }
            catch (Exception e)
            {
                parserResult.Messages.Add(string.Format(LocalizationResources.strings.ParserGenericError, loadFileResult.FileName, e.ToString()));
                return parserResult;
            }

            // A null result from Resolve is reported as an empty file, and HasErrors stays true.
            if (root == null)
            {
                parserResult.Messages.Add(string.Format(LocalizationResources.strings.ParserFileEmpty, loadFileResult.FileName));
                return parserResult;
            }

            try
            {
                var context = new ActivityContext { WorkflowArguments = workflowModel.Arguments, Project = project };
                // Shared by every recursive call of this walk; keys are the workflow's FlowNode
                // and State objects and values are the models built for them.
                var visited = new Dictionary<object, object>();

                // Checked once before the walk; deeper levels check again as they recurse.
                cancellationToken.ThrowIfCancellationRequested();
                // The walk runs through Workarounds.ExecuteWithNullReferenceExceptionRetry with
                // the arguments false, 5 and 1000. Wait blocks until the returned task completes,
                // so Root is set or an exception surfaces before HasErrors is cleared.
                Workarounds.ExecuteWithNullReferenceExceptionRetry(() =>
                {
                    // If the delegate runs more than once, clearing here stops a later attempt
                    // from reusing half-built models left over from an earlier one.
                    visited.Clear();
                    workflowModel.Root = ParseActivity(root, null, context, visited, cancellationToken);
                }, false, 5, 1000).Wait();
                // Emptied after the walk so the map stops holding references to workflow objects
                // and models.
                visited.Clear();
                // Reached only when the walk returned without throwing.
                parserResult.HasErrors = false;
                Trace.WriteLine(string.Format(LocalizationResources.strings.ParsedSuccess, loadFileResult.FileName));
            }
            catch (Exception e)
            {
                // Any failure, including a cancellation raised inside the walk, ends up here as a
                // generic error message with HasErrors still true.
                parserResult.Messages.Add(string.Format(LocalizationResources.strings.ParserGenericError, loadFileResult.FileName, e.ToString()));
            }
            return parserResult;
        }

        /// <summary>
        /// Builds the model for one activity, then parses its children with the new model as their
        /// parent. Container types get a specialised model from a builder, which also parses their
        /// branches into the shared children list. Properties not consumed as children, variables
        /// or display name become arguments or property models. The parent's context is extended
        /// with this activity's own variables before any child is parsed.
        /// </summary>
        private ActivityModel ParseActivity(Activity activity,
                                        IActivityModel parent,
                                        IActivityContext parentContext,
                                        Dictionary<object, object> visited,
                                        CancellationToken cancellationToken)
        {
            ActivityModel parsedActivity = null;
            // Children found in activity collections, delegate handlers and content or Body
            // properties are parsed only after the container model exists, so they receive it as
            // their parent.
            ICollection<Activity> childrenList = new Collection<Activity>();
            // Stays null unless some property holds a variable collection; if several do, the last
            // one seen wins.
            ICollection<Variable> variableList = null;
            string displayName = null;
            var activityProperties = new List<PropertyModel>();
            var activityArguments = new List<ArgumentModel>();
            Type activityType = activity.GetType();

            cancellationToken.ThrowIfCancellationRequested();

            // Looked up with inheritance, so a content property declared on a base class also
            // marks the child property.
            var contentProperty = activityType.GetCustomAttribute<ContentPropertyAttribute>(true);

            // The checks below run in order and the first match consumes the property, so a value
            // that is an activity collection never reaches the argument or property handling.
            foreach (PropertyDescriptor propertyDescriptor in TypeDescriptor.GetProperties(activityType))
            {
                var propertyValue = propertyDescriptor.GetValue(activity);
                // States are reached only through ParseStateMachine, which tracks them in the
                // visited map.
                if (propertyValue is State) continue;
                if (propertyValue is ICollection<Activity> activityCollection)
                {
                    // For example, the activities of a sequence-like container are all queued as
                    // children here, in collection order.
                    activityCollection.ForEach(child => childrenList.Add(child));
                    continue;
                }
                if (propertyValue is ICollection<Variable> variableCollection)
                {
                    variableList = variableCollection;
                    continue;
                }
                // Flowchart nodes and state machine states are skipped because their builders walk
                // them as graphs with cycle tracking; treating them as plain children would parse
                // them without it.
                if (propertyValue is ICollection<FlowNode> || propertyValue is ICollection<State>)
                {
                    continue;
                }

                // DisplayName is stored on the model directly, so it is kept out of the property
                // list.
                if (propertyDescriptor.Name == nameof(Activity.DisplayName))
                {
                    displayName = propertyValue as string;
                    continue;
                }
                // Only the delegate's handler is kept, as an ordinary child; a delegate with no
                // handler adds nothing.
                if (propertyValue is ActivityDelegate del)
                {
                    if (del.Handler != null) childrenList.Add(del.Handler);
                    continue;
                }
                if (propertyValue is Activity act)
                {
                    // Any other Activity-valued property falls through to the browsable check
                    // below.
                    if ((contentProperty != null && propertyDescriptor.Name == contentProperty.Name) || propertyDescriptor.Name == BodyPropertyActivityName)
                    {
                        childrenList.Add(act);
                        continue;
                    }
                }
                // Non-browsable properties are dropped entirely. Argument-typed ones become
                // ArgumentModel entries; everything else becomes a PropertyModel.
                if (propertyDescriptor.IsBrowsable)
                {
                    if (TryParseArgument(propertyDescriptor, activity, out var parsedArgument))
                    {
                        activityArguments.Add(parsedArgument);
                    }
                    else
                    {
                        activityProperties.Add(ParsePropertyModel(propertyDescriptor, activity));
                    }
                }
            }

            var variableModelList = GetVariableModelList(variableList);
            // Workflow arguments come from the parent model's context when there is a parent,
            // otherwise from the passed context. Variables are the inherited ones united with this
            // activity's own, so descendants see both; Union drops entries that compare equal
            // under VariableModel's equality.
            var localContext = new ActivityContext
            {
                WorkflowArguments = (parent?.Context ?? parentContext).WorkflowArguments,
                Variables = parentContext.Variables.Union(variableModelList).ToList(),
                Project = parentContext.Project
            };


            // Builders add their parsed branch activities here first; children collected from the
            // property loop are appended after them.
            var children = new List<IActivityModel>();
            if (activity is Flowchart flowchart)
            {
                parsedActivity = ParseFlowchart(visited, children, localContext, flowchart, cancellationToken);
            }
            else if (activity is StateMachine stateMachine)
            {
                parsedActivity = ParseStateMachine(visited, children, localContext, stateMachine, cancellationToken);
            }
            else if (activity is TryCatch tryCatch)
            {
                parsedActivity = ParseTryActivity(visited, children, localContext, tryCatch, cancellationToken);
            }
            else if (activity is If ifElse)
            {
                parsedActivity = ParseIfActivity(visited, children, localContext, ifElse, cancellationToken);
            }
            else if (activity.GetType().IsGenericType && activity.GetType().GetGenericTypeDefinition() == SwitchType)
            {
                parsedActivity = ParseSwitchActivity(activity, visited, children, localContext, cancellationToken);
            }
            else if (activity is Pick pick)
            {
                parsedActivity = ParsePickActivity(visited, children, localContext, pick, cancellationToken);
            }
            else
            {
                parsedActivity = new ActivityModel
                {
                    Context = localContext
                };
            }

            // Every builder sets Context to localContext, so these children inherit this
            // activity's variables.
            if (childrenList is { Count: > 0 })
            {
                foreach (var activityChild in childrenList)
                {
                    children.Add(ParseActivity(activityChild, parsedActivity, parsedActivity.Context, visited, cancellationToken));
                }
            }

            // The runtime type's assembly-qualified name is used, so a closed generic such as a
            // Switch over Int32 includes its type argument.
            parsedActivity.Type = activityType.AssemblyQualifiedName;
            parsedActivity.DisplayName = displayName;
            parsedActivity.Properties = activityProperties;
            parsedActivity.Arguments = activityArguments;
            parsedActivity.Variables = variableModelList;
            parsedActivity.Children = children;
            parsedActivity.Parent = parent;

            return parsedActivity;
        }

        /// <summary>
        /// Parses the initial state, then every listed state, and collects the Entry, Exit, Trigger
        /// and Action models of all states as children. The set skips models already collected, and
        /// null entries are filtered out before the children are appended.
        /// </summary>
        private ActivityModel ParseStateMachine(Dictionary<object, object> visited, List<IActivityModel> childrenCollection, ActivityContext context, StateMachine stateMachine, CancellationToken cancellationToken)
        {
            var parsedActivity = new StateMachineModel
            {
                Context = context
            };

            var childrenSet = new HashSet<IActivityModel>();
            if (stateMachine.InitialState != null)
            {
                // Parsing the initial state first also parses every state reachable from it
                // through transitions; those states return their cached model when the States list
                // is walked, so InitialState is the same object as its entry in States.
                parsedActivity.InitialState = ParseState(stateMachine.InitialState, childrenSet, parsedActivity, visited, cancellationToken);
            }

            // A null States collection leaves States null rather than empty.
            parsedActivity.States = stateMachine.States?.Select(state =>
                ParseState(state, childrenSet, parsedActivity, visited, cancellationToken)).ToList();

            childrenCollection.AddRange(childrenSet.Where(t => t != null).ToList());

            return parsedActivity;
        }

        /// <summary>
        /// Parses the start node, which recursively parses every node reachable from it, and then
        /// the Nodes list, which returns cached models for nodes already reached. Step activities
        /// become the flowchart's children; decisions and switches contribute null ChildActivity
        /// values, which are filtered out.
        /// </summary>
        private ActivityModel ParseFlowchart(Dictionary<object, object> visited, List<IActivityModel> childrenCollection, ActivityContext context, Flowchart flowchart, CancellationToken cancellationToken)
        {
            var parsedActivity = new FlowchartModel
            {
                Context = context
            };

            var childrenSet = new HashSet<IActivityModel>();
            FlowNodeModel parsedStartNode = null;
            if (flowchart.StartNode != null)
            {
                // The start node is parsed with no incoming connection, so it gains in-connections
                // only from edges that point back to it.
                parsedStartNode = ParseNode(flowchart.StartNode, null, parsedActivity, visited, cancellationToken);
                if (parsedStartNode != null)
                {
                    parsedActivity.StartNode = parsedStartNode;
                    childrenSet.Add(parsedStartNode.ChildActivity);
                }
            }

            // Nodes are passed no incoming connection, so revisiting an already-parsed node here
            // adds no duplicate in-connection.
            var parsedNodes = flowchart.Nodes?.Select(node => ParseNode(node, null, parsedActivity, visited, cancellationToken)).ToList();

            if (parsedNodes != null && parsedNodes.Any())
            {
                // Nodes is assigned only when the list is non-empty; otherwise the model keeps its
                // default value.
                parsedActivity.Nodes = parsedNodes;
                parsedNodes.ForEach(node => childrenSet.Add(node.ChildActivity));
            }

            childrenCollection.AddRange(childrenSet.Where(t => t != null).ToList());
            return parsedActivity;
        }

        /// <summary>
        /// Each branch's trigger and action are parsed with the Pick model as parent and added to
        /// the children. ToList runs the Select right away, so the children are filled in branch
        /// order before the method returns. A branch with a null trigger or action keeps that slot
        /// unset.
        /// </summary>
        private ActivityModel ParsePickActivity(Dictionary<object, object> visited, ICollection<IActivityModel> childrenList, ActivityContext context, Pick pick, CancellationToken cancellationToken)
        {
            var parsedActivity = new PickModel
            {
                Context = context
            };

            if (pick.Branches != null && pick.Branches.Any())
            {
                parsedActivity.PickBranches = pick.Branches.Select(t =>
                {
                    var pickBranch = new PickBranchModel();
                    if (t.Trigger != null)
                    {
                        pickBranch.Trigger = ParseActivity(t.Trigger, parsedActivity, parsedActivity.Context, visited, cancellationToken);
                        childrenList.Add(pickBranch.Trigger);
                    }
                    if (t.Action != null)
                    {
                        pickBranch.Action = ParseActivity(t.Action, parsedActivity, parsedActivity.Context, visited, cancellationToken);
                        childrenList.Add(pickBranch.Action);
                    }

                    return pickBranch;
                }).ToList();
            }

            return parsedActivity;
        }

        /// <summary>
        /// Switch&lt;T&gt; is read by reflection because T is unknown here: Default and Cases are
        /// fetched by property name. Enumerating Cases yields key/value pairs, read through their
        /// Key and Value properties.
        /// </summary>
        private ActivityModel ParseSwitchActivity(Activity activity, Dictionary<object, object> visited, ICollection<IActivityModel> childrenList, ActivityContext context, CancellationToken cancellationToken)
        {
            var parsedActivity = new SwitchModel
            {
                Context = context
            };

            var activityType = activity.GetType();
            if (activityType.GetProperty("Default").GetValue(activity) is Activity defaultActivity)
            {
                parsedActivity.Default = ParseActivity(defaultActivity, parsedActivity, parsedActivity.Context,
                    visited, cancellationToken);
                childrenList.Add(parsedActivity.Default);
            }

            if (activityType.GetProperty("Cases").GetValue(activity) is IEnumerable cases)
            {
                var parsedCaseActivities = new List<CaseModel>();

                foreach (var caseActivity in cases)
                {
                    var key = caseActivity.GetType().GetProperty("Key").GetValue(caseActivity);
                    var innerCaseActivity = caseActivity.GetType().GetProperty("Value").GetValue(caseActivity) as Activity;

                    var parsedCaseActivity = new CaseModel
                    {
                        CaseExpression = key.ToString()
                    };

                    // A case whose activity is missing still produces a CaseModel, just without an
                    // Activity.
                    if (innerCaseActivity != null)
                    {
                        parsedCaseActivity.Activity = ParseActivity(innerCaseActivity, parsedActivity, parsedActivity.Context, visited, cancellationToken);
                        childrenList.Add(parsedCaseActivity.Activity);
                    }

                    parsedCaseActivities.Add(parsedCaseActivity);
                }

                parsedActivity.Cases = parsedCaseActivities;
            }

            return parsedActivity;
        }

        /// <summary>
        /// Only the Then and Else branches are handled here; the Condition argument is picked up by
        /// the property loop in ParseActivity as an ArgumentModel.
        /// </summary>
        private ActivityModel ParseIfActivity(Dictionary<object, object> visited, ICollection<IActivityModel> childrenList, ActivityContext context, If ifElse, CancellationToken cancellationToken)
        {
            var parsedActivity = new IfElseModel
            {
                Context = context,
            };

            if (ifElse.Then != null)
            {
                parsedActivity.ThenBlock = ParseActivity(ifElse.Then, parsedActivity, parsedActivity.Context, visited, cancellationToken);
                childrenList.Add(parsedActivity.ThenBlock);
            }

            if (ifElse.Else != null)
            {
                parsedActivity.ElseBlock = ParseActivity(ifElse.Else, parsedActivity, parsedActivity.Context, visited, cancellationToken);
                childrenList.Add(parsedActivity.ElseBlock);
            }

            return parsedActivity;
        }

        /// <summary>
        /// Parses the Try block, each catch and the Finally block, adding them to the children in
        /// that order. A catch is scanned through its property descriptors: any delegate property
        /// supplies the catch's handler activity, and the ExceptionType property supplies the full
        /// type name, read dynamically.
        /// </summary>
        private ActivityModel ParseTryActivity(Dictionary<object, object> visited, ICollection<IActivityModel> childrenList, ActivityContext context, TryCatch tryCatch, CancellationToken cancellationToken)
        {
            var parsedActivity = new TryCatchModel
            {
                Context = context
            };

            if (tryCatch.Try != null)
            {
                var tryActivity = ParseActivity(tryCatch.Try, parsedActivity, parsedActivity.Context, visited, cancellationToken);
                childrenList.Add(tryActivity);
                parsedActivity.TryBlock = tryActivity;
            }

            if (tryCatch.Catches != null && tryCatch.Catches.Any())
            {
                parsedActivity.Catches = tryCatch.Catches.Select(t =>
                    {
                        var catchBlock = new CatchBlockModel();
                        foreach (PropertyDescriptor propertyDescriptor in TypeDescriptor.GetProperties(t.GetType()))
                        {
                            var value = propertyDescriptor.GetValue(t);
                            if (value is ActivityDelegate activityDelegate)
                            {
                                var activity = activityDelegate.Handler;

                                if (activity != null)
                                {
                                    catchBlock.Activity = ParseActivity(activity, parsedActivity, parsedActivity.Context, visited, cancellationToken);
                                    childrenList.Add(catchBlock.Activity);
                                }
                            }
                            else if (propertyDescriptor.Name.Equals("ExceptionType"))
                            {
                                // Reads FullName dynamically from the value of the ExceptionType
                                // property, giving a namespace-qualified exception type name.
                                catchBlock.ExceptionType = value.AsDynamic().FullName;
                            }
                        }
                        return catchBlock;
                    }
                ).ToList();
            }

            if (tryCatch.Finally != null)
            {
                var finallyActivity = ParseActivity(tryCatch.Finally, parsedActivity, parsedActivity.Context, visited,
                    cancellationToken);
                childrenList.Add(finallyActivity);
                parsedActivity.FinallyBlock = finallyActivity;
            }

            return parsedActivity;
        }

        /// <summary>
        /// Always returns a list, empty for a null or empty collection. The variable's declared
        /// type is stored as is, without the generic unwrapping applied to arguments.
        /// </summary>
        private List<VariableModel> GetVariableModelList(ICollection<Variable> variableList)
        {
            var parsedVariableList = new List<VariableModel>();

            if (variableList != null && variableList.Count > 0)
            {
                foreach (var variable in variableList)
                {
                    parsedVariableList.Add(new VariableModel
                    {
                        DisplayName = variable.Name,
                        Type = variable.Type.AssemblyQualifiedName,
                        DefaultValue = GetExpression(variable.Default)
                    });
                }
            }

            return parsedVariableList;
        }

        /// <summary>
        /// Returns the cached model when the state was already parsed. Otherwise the model is
        /// registered before any transition is followed, so a cycle such as A to B and back to A
        /// ends at the cached model for A instead of recursing forever.
        /// </summary>
        private StateModel ParseState(State currentState, HashSet<IActivityModel> childrenSet, IStateMachineModel parentActivity, Dictionary<object, object> visited, CancellationToken cancellationToken)
        {
            if (visited.TryGetValue(currentState, out object visitedObject))
            {
                return visitedObject as StateModel;
            }

            cancellationToken.ThrowIfCancellationRequested();
            var parsedState = new StateModel();
            visited[currentState] = parsedState;

            parsedState.Variables = GetVariableModelList(currentState.Variables);
            // A state's scope is the state machine's context plus the state's own variables;
            // Entry, Exit and transition activities all use it.
            var context = new ActivityContext
            {
                WorkflowArguments = parentActivity.Context.WorkflowArguments,
                Variables = parentActivity.Context.Variables.Union(parsedState.Variables).ToList(),
                Project = parentActivity.Context.Project
            };

            parsedState.Context = context;
            if (currentState.Entry != null)
            {
                // Entry and Exit models receive the state machine model as parent, not the state.
                parsedState.Entry = ParseActivity(currentState.Entry, parentActivity, parsedState.Context, visited, cancellationToken);
                childrenSet.Add(parsedState.Entry);
            }

            if (currentState.Exit != null)
            {
                parsedState.Exit = ParseActivity(currentState.Exit, parentActivity, parsedState.Context, visited, cancellationToken);
                childrenSet.Add(parsedState.Exit);
            }

            parsedState.Transitions = GetTransitionList(currentState, childrenSet, parentActivity, parsedState, visited, cancellationToken);
            // These fields are set after the transitions are walked, so a cyclic visit during that
            // walk sees this model before its name and final flag are filled in.
            parsedState.DisplayName = currentState.DisplayName;
            parsedState.IsFinal = currentState.IsFinal;
            parsedState.Owner = parentActivity;

            return parsedState;
        }

        /// <summary>
        /// Builds one TransitionImpl per transition, in order, and returns an empty list when there
        /// are none. Action and Trigger are parsed in the source state's context. The target state
        /// is parsed recursively or taken from the visited map, and From always points to the
        /// source state's model.
        /// </summary>
        private List<TransitionImpl> GetTransitionList(State currentState, HashSet<IActivityModel> childrenSet, IStateMachineModel parentActivity, StateModel model, Dictionary<object, object> visited, CancellationToken cancellationToken)
        {
            var transitions = new List<TransitionImpl>();
            if (currentState.Transitions != null && currentState.Transitions.Count > 0)
            {
                foreach (var transition in currentState.Transitions)
                {
                    var parsedTransition = new TransitionImpl
                    {
                        DisplayName = transition.DisplayName,
                        Condition = ParseExpression(transition.Condition, nameof(transition.Condition))
                    };
                    if (transition.Action != null)
                    {
                        parsedTransition.Action = ParseActivity(transition.Action, parentActivity, model.Context, visited, cancellationToken);
                        childrenSet.Add(parsedTransition.Action);
                    }
                    if (transition.Trigger != null)
                    {
                        parsedTransition.Trigger = ParseActivity(transition.Trigger, parentActivity, model.Context, visited, cancellationToken);
                        childrenSet.Add(parsedTransition.Trigger);
                    }
                    if (transition.To != null)
                    {
                        parsedTransition.To = ParseState(transition.To, childrenSet, parentActivity, visited, cancellationToken);
                    }

                    parsedTransition.From = model;
                    transitions.Add(parsedTransition);
                }
            }
            return transitions;
        }

        /// <summary>
        /// Parses a flowchart node once and returns the same model on later visits. Each visit
        /// along an edge adds that edge to the target's InConnections; for example, two steps whose
        /// Next both lead to node C leave C with two in-connections. Out-connections are built by
        /// the node-type helpers through ParseLocal.
        /// </summary>
        private FlowNodeModel ParseNode(FlowNode currentNode, IConnection inConnection, IFlowchartModel parentActivity, Dictionary<object, object> visited, CancellationToken cancellationToken)
        {
            if (visited.TryGetValue(currentNode, out object visitedObject))
            {
                var visitedEl = visitedObject as FlowNodeModel;
                if (inConnection != null)
                {
                    visitedEl.InConnections.Add(inConnection);
                }
                return visitedEl;
            }

            cancellationToken.ThrowIfCancellationRequested();
            var model = new FlowNodeModel();
            // Registered before its successors are parsed so that a loop back to this node finds
            // the cached model.
            visited[currentNode] = model;
            var outConnections = new List<IConnection>();

            // Parses a successor with an incoming connection from this model under the given key
            // ("Next", true, false or a switch case key). The caller then records the matching
            // outgoing connection to the returned model, so every edge appears once on each side.
            IFlowNodeModel ParseLocal(FlowNode nextNode, object outKey)
            {
                return ParseNode(nextNode, new ConnectionImpl(model, outKey), parentActivity, visited, cancellationToken);
            }

            if (currentNode is FlowStep flowStep)
            {
                ParseFlowStep(flowStep, parentActivity, model, outConnections, visited, ParseLocal, cancellationToken);
            }
            else if (currentNode is FlowDecision flowDecision)
            {
                ParseFlowDecision(flowDecision, model, outConnections, ParseLocal);
            }
            else if (currentNode.GetType().IsGenericType)
            {
                ParseFlowSwitch(currentNode, model, outConnections, ParseLocal);
            }

            if (inConnection != null)
            {
                model.InConnections.Add(inConnection);
            }

            model.OutConnections = outConnections;
            model.Owner = parentActivity;
            return model;
        }

        /// <summary>
        /// Handles a generic flow switch through its property descriptors, because its case type is
        /// unknown. Default gets a null connection key, Expression becomes the node's expression,
        /// and each case gets a connection keyed by its case value.
        /// </summary>
        private void ParseFlowSwitch(FlowNode currentNode, FlowNodeModel model, List<IConnection> outConnections, Func<FlowNode, object, IFlowNodeModel> parseLocal)
        {
            var properties = TypeDescriptor.GetProperties(currentNode.GetType());
            foreach (PropertyDescriptor propertyDescriptor in properties)
            {
                var value = propertyDescriptor.GetValue(currentNode);
                if (value is FlowNode defaultValue && propertyDescriptor.Name == "Default")
                {
                    if (defaultValue != null)
                    {
                        outConnections.Add(new ConnectionImpl(parseLocal(defaultValue, null), null));
                    }
                }
                else if (value is ActivityWithResult expression && propertyDescriptor.Name == "Expression")
                {
                    model.Expression = ParseExpression(expression, propertyDescriptor.Name);
                }
                else if (propertyDescriptor.Name == "Cases")
                {
                    // Keys and Values are read dynamically and paired by position, so each case
                    // key is matched with the node at the same position in the values sequence.
                    var keys = value.AsDynamic().Keys.RealObject as IEnumerable;
                    var values = value.AsDynamic().Values.RealObject as IEnumerable;
                    var zip = keys.Cast<object>().Zip(values.Cast<object>(), (f, s) => (key: f, value: s));

                    foreach (var (key, caseNode) in zip)
                    {
                        outConnections.Add(new ConnectionImpl(parseLocal((FlowNode)caseNode, key), key));
                    }
                }
            }

            // Read dynamically because the generic node type is unknown at compile time.
            model.DisplayName = currentNode.AsDynamic().DisplayName as string;
        }

        /// <summary>
        /// Records the condition as the node's expression and adds out-connections keyed true and
        /// false for whichever branches exist.
        /// </summary>
        private void ParseFlowDecision(FlowDecision flowDecision, FlowNodeModel model, List<IConnection> outConnections, Func<FlowNode, object, IFlowNodeModel> parseLocal)
        {
            if (flowDecision.Condition != null)
            {
                model.Expression = ParseExpression(flowDecision.Condition, nameof(flowDecision.Condition));
            }

            if (flowDecision.True != null)
            {
                outConnections.Add(new ConnectionImpl(parseLocal(flowDecision.True, true), true));
            }

            if (flowDecision.False != null)
            {
                outConnections.Add(new ConnectionImpl(parseLocal(flowDecision.False, false), false));
            }

            model.DisplayName = flowDecision.DisplayName;
        }

        /// <summary>
        /// The step's action is parsed before its successor, with the flowchart model as parent and
        /// the flowchart's context as scope. The node's display name comes from the action, falling
        /// back to the step's own DisplayName read dynamically.
        /// </summary>
        private void ParseFlowStep(FlowStep flowStep, IFlowchartModel parentActivity, FlowNodeModel model, List<IConnection> outConnections, Dictionary<object, object> visited, Func<FlowNode, object, IFlowNodeModel> parseLocal, CancellationToken cancellationToken)
        {
            if (flowStep.Action != null)
            {
                model.ChildActivity = ParseActivity(flowStep.Action, parentActivity, parentActivity.Context, visited,
                    cancellationToken);
                model.DisplayName = model.ChildActivity?.DisplayName ?? flowStep.AsDynamic().DisplayName;
            }

            if (flowStep.Next != null)
            {
                outConnections.Add(new ConnectionImpl(parseLocal(flowStep.Next, "Next"), "Next"));
            }
        }

        /// <summary>
        /// Builds a property model recursively. If the property's converter is an
        /// ExpandableObjectConverter, the value's own properties become nested arguments and
        /// property models, and DefinedExpression stays unset. Otherwise the value's ToString text
        /// is stored, and a null value gives a null expression. Unlike the top level, nested
        /// properties are not filtered by IsBrowsable.
        /// </summary>
        private PropertyModel ParsePropertyModel(PropertyDescriptor propertyDescriptor, object target)
        {
            var parsedPropertyModel = new PropertyModel
            {
                DisplayName = propertyDescriptor.DisplayName,
                Type = propertyDescriptor.PropertyType.AssemblyQualifiedName
            };

            var childrenPropertyList = new List<IPropertyModel>();
            var childrenArgumentList = new List<IArgumentModel>();
            var propertyValue = propertyDescriptor.GetValue(target);

            void ParseNestedMembers()
            {
                // Descriptors are taken from the value instance rather than the declared type, so
                // they reflect the object actually stored.
                var properties = TypeDescriptor.GetProperties(propertyValue);
                foreach (PropertyDescriptor childProperty in properties)
                {
                    if (TryParseArgument(childProperty, propertyValue, out var parsedArgument))
                    {
                        childrenArgumentList.Add(parsedArgument);
                    }
                    else
                    {
                        childrenPropertyList.Add(ParsePropertyModel(childProperty, propertyValue));
                    }
                }
            }

            if (ExpandableObjectConverterType.IsAssignableFrom(propertyDescriptor.Converter.GetType()))
            {
                ParseNestedMembers();
            }
            else
            {
                parsedPropertyModel.DefinedExpression = propertyValue?.ToString();
            }

            parsedPropertyModel.Properties = childrenPropertyList;
            parsedPropertyModel.Arguments = childrenArgumentList;

            return parsedPropertyModel;
        }

        /// <summary>
        /// Succeeds only for properties whose declared type derives from Argument. The model's Type
        /// is the argument's generic type parameter, so an InArgument&lt;string&gt; property is
        /// recorded as String, and its expression text comes from GetExpression.
        /// </summary>
        private bool TryParseArgument(PropertyDescriptor propertyDescriptor, object target, out ArgumentModel argument)
        {
            if (!ArgumentType.IsAssignableFrom(propertyDescriptor.PropertyType))
            {
                argument = null;
                return false;
            }
            var parsedArgument = new ArgumentModel();
            var type = propertyDescriptor.PropertyType;
            var genericTypeName = GetUnderlyingTypeAssemblyQualifiedName(type);

            parsedArgument.DisplayName = propertyDescriptor.DisplayName;
            parsedArgument.Type = genericTypeName;

            object propertyValue = propertyDescriptor.GetValue(target);

            parsedArgument.DefinedExpression = GetExpression((propertyValue as Argument)?.Expression);

            SetArgumentDirection(type, parsedArgument);

            argument = parsedArgument;
            return true;
        }

        /// <summary>
        /// Converts each DynamicActivity property into an ArgumentModel. Argument-typed properties
        /// get a direction and their expression as default value. Any other property is marked as a
        /// Property, and its value text is URL-unescaped and then stripped of quote characters at
        /// both ends; for example, the text "a%20b" in quotes becomes a b.
        /// </summary>
        private List<ArgumentModel> GetWorkflowArguments(DynamicActivity activity)
        {
            var workflowArguments = new List<ArgumentModel>();

            foreach (var property in activity.Properties)
            {
                var parsedArgument = new ArgumentModel
                {
                    DisplayName = property.Name,
                    Type = GetUnderlyingTypeAssemblyQualifiedName(property.Type)
                };
                if (property.Type.IsSubclassOf(ArgumentType))
                {
                    parsedArgument.DefaultValue = GetExpression((property.Value as Argument)?.Expression);
                    SetArgumentDirection(property.Type, parsedArgument);
                }
                else
                {
                    parsedArgument.Direction = ArgumentDirection.Property;

                    var propertyValue = property.Value?.ToString();
                    if (propertyValue != null)
                    {
                        propertyValue = Uri.UnescapeDataString(propertyValue);
                        propertyValue = propertyValue.Trim(new[] { '"' });
                    }

                    parsedArgument.DefaultValue = propertyValue;
                }

                workflowArguments.Add(parsedArgument);
            }

            return workflowArguments;
        }

        /// <summary>
        /// In is tested before Out, and every other argument type, such as InOutArgument, falls
        /// through to InOut.
        /// </summary>
        private static void SetArgumentDirection(Type propType, ArgumentModel argModel)
        {
            if (InArgumentType.IsAssignableFrom(propType))
            {
                argModel.Direction = ArgumentDirection.In;
                return;
            }

            if (OutArgumentType.IsAssignableFrom(propType))
            {
                argModel.Direction = ArgumentDirection.Out;
                return;
            }

            argModel.Direction = ArgumentDirection.InOut;
        }

        /// <summary>
        /// Returns null for a missing expression. The display name passed in takes precedence over
        /// the expression's own, and the type is the unwrapped result type.
        /// </summary>
        private MemberModel ParseExpression(ActivityWithResult expression, string displayName = null)
        {
            if (expression == null)
            {
                return null;
            }

            return new MemberModel
            {
                Type = GetUnderlyingTypeAssemblyQualifiedName(expression.ResultType),
                DisplayName = displayName ?? expression.DisplayName,
                DefinedExpression = GetExpression(expression)
            };
        }

        /// <summary>
        /// A non-generic type yields its own name, and a generic type yields only its first type
        /// argument. For example, InArgument&lt;Int32&gt; yields Int32's assembly-qualified name,
        /// and a two-argument generic yields only the first argument.
        /// </summary>
        private string GetUnderlyingTypeAssemblyQualifiedName(Type type)
        {
            if (!type.IsGenericType)
            {
                return type.AssemblyQualifiedName;
            }

            var genericArgs = type.GetGenericArguments();
            if (genericArgs == null) return null;
            return genericArgs.FirstOrDefault()?.AssemblyQualifiedName;
        }

        /// <summary>
        /// Text expressions return their source text unchanged. Any other expression uses its
        /// ToString result, which is passed through WrapInDoubleQuotes when the result type is
        /// string.
        /// </summary>
        private string GetExpression(ActivityWithResult expression)
        {
            if (expression == null)
                return null;


            if (expression is ITextExpression textExpression)
            {
                return textExpression.ExpressionText;
            }

            return expression.ResultType == StringType
                ? expression.ToString().WrapInDoubleQuotes()
                : expression.ToString();
        }
    }
}
