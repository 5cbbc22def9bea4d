/*
 * Turns a loaded workflow activity tree into the server's model objects: a workflow model with its
 * arguments and imported namespaces, and a tree of activity models that mirrors the activities.
 * ParseActivity scans each activity's properties through TypeDescriptor and sorts them into
 * children, variables, delegate arguments, arguments and plain properties. It then hands
 * flowcharts, state machines, try/catch, if, switch and pick activities to dedicated parsers. Each
 * model's context adds its own variables and delegate arguments to its ancestors'. A visited map,
 * shared across the walk, maps flow nodes and states reached more than once, or in cycles, to one
 * model.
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
using System.Windows;
using System.Windows.Markup;
using System.Windows.Threading;
using System.Xaml;
using Microsoft.CSharp.RuntimeBinder;
using ReflectionMagic;
using UiPath.Shared;
using UiPath.Shared.Extensions;
using UiPath.Studio.Analyzer.Models;
using UiPath.Studio.DataBaseServer.Models;
using UiPath.Studio.DataBaseServer.Services.Interfaces;
using UiPath.Studio.DataBaseServer.Services.Workflow.Interfaces;
using UiPath.Studio.DataBaseServer.Services.Workflow.Parser;
using UiPath.Studio.DataBaseServer.Shared.Models.Workflow;
using UiPath.Studio.DataBaseServer.Shared.Parser;
using UiPath.Studio.Plugin.Workflow.Utilities;
using UiPath.Studio.Shared.Utilities;
using System.IO.Abstractions;
using ActivityContext = UiPath.Studio.DataBaseServer.Shared.Models.Workflow.ActivityContext;


namespace UiPath.Studio.DataBaseServer.Services.Workflow
{
    /// <summary>
    /// Only derived classes can create it, since the constructor is protected; they supply the id
    /// behaviour and may override ParseHook.
    /// </summary>
    internal class WorkflowParser
    {
        /// <summary>
        /// One instance serves every activity parsed here; it decides which properties count as
        /// arguments and extracts delegate input arguments.
        /// </summary>
        private readonly ArgumentsParser _argumentsParser = new ArgumentsParser();
        /// <summary>
        /// Open generic definition, compared against each activity's generic type definition so any
        /// Switch&lt;T&gt; is recognised whatever T is.
        /// </summary>
        private static readonly Type SwitchType = typeof(Switch<>);
        /// <summary>
        /// Property name that, alongside the content property, marks an activity-valued property as
        /// a child activity.
        /// </summary>
        private const string BodyPropertyActivityName = "Body";
        /// <summary>
        /// Properties whose converter derives from this type are expanded into nested property and
        /// argument models instead of being kept as one text value.
        /// </summary>
        private static readonly Type ExpandableObjectConverterType = typeof(ExpandableObjectConverter);
        /// <summary>
        /// Supplies ids for activities, and for flow nodes and states whose type exposes no Id
        /// property.
        /// </summary>
        private readonly IWorkflowParserIdBehavior _idBehavior;

        protected WorkflowParser(IWorkflowParserIdBehavior idBehavior)
        {
            _idBehavior = idBehavior;
        }

        /// <summary>
        /// The model of a loaded workflow before its activities are parsed: its arguments and imported
        /// namespaces.
        /// </summary>
        protected WorkflowModel InitializeModel(DynamicActivity activityModel)
        {
            var parsedWorkflow = new WorkflowModel();
            parsedWorkflow.Arguments = _argumentsParser.GetWorkflowArguments(activityModel);

            // Namespaces are read from the implementation's text-expression settings and copied
            // into a list.
            parsedWorkflow.ImportedNamespaces = TextExpression.GetNamespacesForImplementation(activityModel)
                .ToList();
            return parsedWorkflow;
        }

        /// <summary>
        /// Entry point for derived classes: it unpacks the visited map and cancellation token from
        /// the parse context, so one map serves the whole walk and a flow node or state reached
        /// twice resolves to the same model.
        /// </summary>
        protected ActivityModel ParseActivity(Activity root, IActivityModel parentInfo, IWorkflowElement parentProperty,
            IActivityContext context, WorkflowParseContext parseWorkflowContext)
            => ParseActivity(root, parentInfo, parentProperty, context, parseWorkflowContext.Visited, parseWorkflowContext.CancellationToken);

        /// <summary>Runs for each activity, after its own model is made and before its children are parsed.</summary>
        protected virtual void ParseHook(Activity activity, ActivityModel model)
        {
        }

        /// <summary>
        /// Builds the model for one activity and, recursively, its subtree. parent is the nearest
        /// activity model and supplies workflow arguments. immediateParent is the element that
        /// directly holds this activity, such as a branch, case block, transition or flow node.
        /// parentContext supplies the variables and delegate arguments in scope.
        /// </summary>
        private ActivityModel ParseActivity(Activity activity, IActivityModel parent, IWorkflowElement immediateParent,
            IActivityContext parentContext, Dictionary<object, object> visited, CancellationToken cancellationToken)
        {
            ActivityModel parsedRoot = null;
            // Children found by the property scan; they are parsed only after this model's members
            // are set, and appended after any children the dedicated parsers add.
            ICollection<Activity> childrenList = new Collection<Activity>();
            ICollection<Variable> parsedVariables = null;
            string displayName = null;
            var delegateArgumentsList = new List<ArgumentModel>();
            var propertiesList = new List<PropertyModel>();
            var dynamicArguments = new List<ArgumentModel>();
            var internalArguments = new List<ArgumentModel>();
            var internalProperties = new List<PropertyModel>();

            var activityType = activity.GetType();
            // Cancellation is checked once per activity, so a long parse stops at the next
            // activity boundary.
            cancellationToken.ThrowIfCancellationRequested();
            // Inherited attributes count, so a derived activity reuses its base class's content
            // property name.
            var contentPropertyAttribute = activityType.GetCustomAttribute<ContentPropertyAttribute>(true);

            // Each property lands in exactly one bucket and the first matching test wins. A
            // collection of activities is taken as children before any other check, and a property
            // named DisplayName is recognised only if its value matches none of the collection
            // tests above it.
            foreach (PropertyDescriptor propertyDescriptor in TypeDescriptor.GetProperties(activityType))
            {
                var parsedPropertyValue = propertyDescriptor.GetValue(activity);
                // States are modelled by ParseState from the state machine's own members, not from
                // the property scan.
                if (parsedPropertyValue is State)
                    continue;
                // Flow node and state collections are skipped below because ParseFlowchart and
                // ParseStateMachine walk them with link and cycle tracking.
                if (parsedPropertyValue is IEnumerable<Activity> constrainedChildren)
                    constrainedChildren.ForEach(c => childrenList.Add(c));
                else if (parsedPropertyValue is ICollection<Variable> variables)
                    parsedVariables = variables;
                else if (parsedPropertyValue is ICollection<FlowNode> flowNodes)
                    continue;
                else if (parsedPropertyValue is ICollection<State> states)
                    continue;
                else if (propertyDescriptor.Name == "DisplayName")
                    displayName = parsedPropertyValue as string;
                else if (parsedPropertyValue is ActivityDelegate activityDelegate)
                {
                    // The delegate's input arguments are in scope for its handler, which is why
                    // they join the context built below; the handler itself becomes a child.
                    delegateArgumentsList = _argumentsParser.ExtractDelegateInArguments(activityDelegate);
                    if (activityDelegate.Handler != null)
                        childrenList.Add(activityDelegate.Handler);
                }
                else if (parsedPropertyValue is Activity innerActivity && (contentPropertyAttribute != null &&
                                                                  propertyDescriptor.Name == contentPropertyAttribute.Name ||
                                                                  propertyDescriptor.Name == BodyPropertyActivityName))
                        childrenList.Add(innerActivity);
                else if (_argumentsParser.TryParseArguments(propertyDescriptor, activity, out var argumentModels))
                {
                    // Activity-valued properties that are neither the content property nor Body
                    // fall through to here; the dedicated parsers below pick up If, TryCatch,
                    // Switch and Pick branches. Non-browsable members go to the internal lists,
                    // which keeps them out of the visible Arguments and Properties.
                    if (!propertyDescriptor.IsBrowsable)
                        internalArguments.AddRange(argumentModels);
                    else
                        dynamicArguments.AddRange(argumentModels);
                }
                else
                {
                    // Anything that is not an argument becomes a property model, expanded into
                    // nested members when its converter allows.
                    if (!propertyDescriptor.IsBrowsable)
                        internalProperties.Add(ParsePropertyModel(propertyDescriptor, activity));
                    else
                        propertiesList.Add(ParsePropertyModel(propertyDescriptor, activity));
                }

            }


            // A null or empty variable collection yields an empty list, so the union below always
            // has a list to combine.
            var parsedVariablesList = GetVariableModelList(parsedVariables);

            // Scope grows downward: the context holds the parent's variables and delegate
            // arguments plus this activity's own. For example, a Sequence declaring x nested in a
            // Sequence declaring y sees both x and y, while its siblings see only y. Workflow
            // arguments come from the parent model when there is one, otherwise from the context
            // passed in.
            var context = new ActivityContext
            {
                WorkflowArguments = (parent?.Context ?? parentContext).WorkflowArguments,
                Variables = parentContext.Variables.Union(parsedVariablesList).ToList(),
                DelegateArguments = parentContext.DelegateArguments.Union(delegateArgumentsList).ToList(),
                Project = parentContext.Project
            };

            // Filled by the dedicated parsers below with the children they walk themselves; the
            // property-scan children are appended to it later.
            var children = new List<IActivityModel>();
            // The case order picks the model class. Each dedicated parser returns a specialised
            // model that already holds this context and has added its own children; anything
            // unmatched gets a plain ActivityModel.
            switch (activity)
            {
                case Flowchart flowchart:
                    parsedRoot = ParseFlowchart(visited, children, context, flowchart, cancellationToken);
                    break;
                case StateMachine stateMachine:
                    parsedRoot = ParseStateMachine(visited, children, context, stateMachine, cancellationToken);
                    break;
                case TryCatch tryCatch:
                    parsedRoot = ParseTryActivity(visited, children, context, tryCatch, cancellationToken);
                    break;
                case If ifElse:
                    parsedRoot = ParseIfActivity(visited, children, context, ifElse, cancellationToken);
                    break;
                default:
                {
                    // Switch<T> is matched by generic type definition because a type pattern
                    // cannot name an open generic.
                    if (activity.GetType().IsGenericType && activity.GetType().GetGenericTypeDefinition() == SwitchType)
                        parsedRoot = ParseSwitchActivity(activity, visited, children, context, cancellationToken);
                    else
                    {
                        switch (activity)
                        {
                            case Pick pick:
                                parsedRoot = ParsePickActivity(visited, children, context, pick, cancellationToken);
                                break;
                            default:
                                parsedRoot = new ActivityModel
                                {
                                    Context = context
                                };
                                break;
                        }
                    }

                    break;
                }
            }

            // Common members are assigned here for every model type. Children is the same list the
            // dedicated parsers filled, so later appends show up on the model too.
            parsedRoot.ImmediateParent = immediateParent;
            parsedRoot.Type = activityType.AssemblyQualifiedName;
            parsedRoot.DisplayName = displayName;
            parsedRoot.Properties = propertiesList;
            parsedRoot.Arguments = dynamicArguments;
            parsedRoot.Variables = parsedVariablesList;
            parsedRoot.DelegateArguments = delegateArgumentsList;
            parsedRoot.InternalArguments = internalArguments;
            parsedRoot.InternalProperties = internalProperties;
            parsedRoot.Children = children;
            parsedRoot.Parent = parent;
            parsedRoot.ToolboxName = activityType.GetSearchClassNameFromActivityType();

            // This runs once the members are set (package bindings read them) and before children
            // are parsed. The hook's data is on the model by the time recursion uses it as a parent.
            parsedRoot.Id = _idBehavior.GetElementId(activity);
            ParseHook(activity, parsedRoot);

            // Only these property-scan children are parsed after the id and hook; children walked
            // by the dedicated parsers were parsed before them. Each child gets this model as both
            // parent and immediate parent and inherits its context.
            if (childrenList != null && childrenList.Count > 0)
            {
                foreach (var child in childrenList)
                    children.Add(ParseActivity(child, parsedRoot, parsedRoot, parsedRoot.Context, visited, cancellationToken));
            }

            return parsedRoot;
        }

        /// <summary>
        /// A state can be reached from the initial state, the States list and transition targets,
        /// and the visited map hands back the model already built, so each state gets one
        /// StateModel. Entry, exit, transition action and trigger models collect in a set and
        /// become the machine's children once nulls are dropped.
        /// </summary>
        private ActivityModel ParseStateMachine(Dictionary<object, object> visited,
            List<IActivityModel> childrenCollection, ActivityContext context, StateMachine stateMachine, CancellationToken cancellationToken)
        {
            var result = new StateMachineModel
            {
                Context = context                
            };
            var childrenSet = new HashSet<IActivityModel>();
            if (stateMachine.InitialState != null)
                result.InitialState = ParseState(stateMachine.InitialState, childrenSet, result, visited, cancellationToken);
            // A null States collection leaves States null rather than empty.
            result.States = stateMachine.States?.Select(state => ParseState(state, childrenSet, result, visited, cancellationToken)).ToList();
            childrenCollection.AddRange(childrenSet.Where(t=> t != null).ToList());

            return result;
        }

        /// <summary>
        /// Nodes are parsed with no incoming link; links are recorded only as ParseNode follows
        /// edges. When the start node also appears in Nodes, the visited map returns the same node
        /// model, so its child activity enters the set once. Decision and switch nodes have no
        /// child activity, and the filter below drops their nulls. An empty Nodes list leaves Nodes
        /// unset.
        /// </summary>
        private ActivityModel ParseFlowchart(Dictionary<object, object> visited,
            List<IActivityModel> childrenCollection, ActivityContext context, Flowchart flowchart, CancellationToken cancellationToken)
        {
            var parsedWorkflowRoot = new FlowchartModel
            {
                Context = context
            };

            var childrenSet = new HashSet<IActivityModel>();
            if (flowchart.StartNode != null)
            {
                var startNodeModel = ParseNode(flowchart.StartNode, null, parsedWorkflowRoot, visited, cancellationToken);
                if (startNodeModel != null)
                {
                    parsedWorkflowRoot.StartNode = startNodeModel;
                    childrenSet.Add(startNodeModel.ChildActivity);
                }
            }

            var parsedNodes = flowchart.Nodes?.Select(node => ParseNode(node, null, parsedWorkflowRoot, visited, cancellationToken)).ToList();
            if (parsedNodes != null && parsedNodes.Any())
            {
                parsedWorkflowRoot.Nodes = parsedNodes;
                parsedNodes.ForEach(node => childrenSet.Add(node.ChildActivity));
            }

            childrenCollection.AddRange(childrenSet.Where(t => t != null).ToList());

            return parsedWorkflowRoot;
        }

        /// <summary>
        /// Each branch's trigger and action are parsed with the Pick model as parent and the branch
        /// model as immediate parent, then appended to the children in branch order, trigger before
        /// action. With no branches, PickBranches stays unset.
        /// </summary>
        private ActivityModel ParsePickActivity(Dictionary<object, object> visited,
            ICollection<IActivityModel> childrenList, ActivityContext context, Pick pick, CancellationToken cancellationToken)
        {
            var root = new PickModel
            {
                Context = context,
            };

            if (pick.Branches != null && pick.Branches.Any())
            {
                root.PickBranches = pick.Branches.Select(t =>
                {
                    var pickBranch = new PickBranchModel();
                    if (t.Trigger != null)
                    {
                        pickBranch.Trigger = ParseActivity(t.Trigger, root, pickBranch, root.Context, visited, cancellationToken);
                        childrenList.Add(pickBranch.Trigger);
                    }

                    if (t.Action != null)
                    {
                        pickBranch.Action = ParseActivity(t.Action, root, pickBranch, root.Context, visited, cancellationToken);
                        childrenList.Add(pickBranch.Action);
                    }
                    pickBranch.Variables = GetVariableModelList(t.Variables);
                    pickBranch.DisplayName = t.DisplayName;
                    pickBranch.Type = t.GetType().AssemblyQualifiedName;
                    pickBranch.Parent = root;
                    return pickBranch;
                }).ToList();
            }

            return root;
        }

        /// <summary>
        /// Switch&lt;T&gt; is read by reflection because T is unknown here: Default and Cases are
        /// read by name, and so are each case entry's Key and Value. For example, a
        /// Switch&lt;int&gt; with cases 1 and 2 and a default yields the default child first, then
        /// the case activities in dictionary order, with CaseExpression values "1" and "2".
        /// </summary>
        private ActivityModel ParseSwitchActivity(Activity activity, Dictionary<object, object> visited,
            ICollection<IActivityModel> childrenList, ActivityContext context, CancellationToken cancellationToken)
        {
            var root = new SwitchModel
            {
                Context = context,
            };

            var switchType = activity.GetType();
            var defaultActivity = switchType.GetProperty("Default").GetValue(activity) as Activity;
            if (defaultActivity != null)
            {
                root.Default = ParseActivity(defaultActivity, root, root, root.Context, visited, cancellationToken);
                childrenList.Add(root.Default);
            }

            var casesList = switchType.GetProperty("Cases").GetValue(activity) as IEnumerable;
            if (casesList != null)
            {
                var parsedCaseBlocks = new List<CaseModel>();
                foreach (var element in casesList)
                {
                    var key = element.GetType().GetProperty("Key").GetValue(element);
                    var value = element.GetType().GetProperty("Value").GetValue(element) as Activity;
                    var caseBlock = new CaseModel
                    {
                        CaseExpression = key.ToString()
                    };
                    // A case with no activity is still recorded, holding only its expression.
                    if (value != null)
                    {
                        caseBlock.Activity = ParseActivity(value, root, root, root.Context, visited, cancellationToken);
                        childrenList.Add(caseBlock.Activity);
                    }

                    parsedCaseBlocks.Add(caseBlock);
                }
                root.Cases = parsedCaseBlocks;
            }

            return root;
        }

        /// <summary>
        /// Then and Else are parsed with the If model as both parent and immediate parent. Children
        /// list Then before Else, and a missing branch stays null and adds no child.
        /// </summary>
        private ActivityModel ParseIfActivity(Dictionary<object, object> visited,
            ICollection<IActivityModel> childrenList, ActivityContext context, If ifElse, CancellationToken cancellationToken)
        {
            var root = new IfElseModel
            {
                Context = context,
            };
            
            if (ifElse.Then != null)
            {
                root.ThenBlock = ParseActivity(ifElse.Then, root, root, root.Context, visited, cancellationToken);
                childrenList.Add(root.ThenBlock);

            }

            if (ifElse.Else != null)
            {
                root.ElseBlock = ParseActivity(ifElse.Else, root, root, root.Context, visited, cancellationToken);
                childrenList.Add(root.ElseBlock);

            }

            return root;
        }

        /// <summary>
        /// Try, each catch handler and Finally are added to the children in that order, all with
        /// the TryCatch model as parent and immediate parent.
        /// </summary>
        private ActivityModel ParseTryActivity(Dictionary<object, object> visited,
            ICollection<IActivityModel> childrenList, ActivityContext context, TryCatch tryCatch, CancellationToken cancellationToken)
        {
            var root = new TryCatchModel
            {
                Context = context,
            };
            
            
            if (tryCatch.Try != null)
            {
                var tryActivity = ParseActivity(tryCatch.Try, root, root, root.Context, visited, cancellationToken);
                childrenList.Add(tryActivity);
                root.TryBlock = tryActivity;
            }

            if (tryCatch.Catches != null && tryCatch.Catches.Any())
            {
                root.Catches = tryCatch.Catches.Select(t =>
                {
                    var catchBlock = new CatchBlockModel();
                    // Catch is generic over its exception type, so its members are found through
                    // TypeDescriptor. The delegate property supplies the handler activity, and
                    // ExceptionType supplies the type name through a dynamic FullName read. A
                    // catch without a handler keeps a null Activity.
                    foreach (PropertyDescriptor propertyDescriptor in TypeDescriptor.GetProperties(t.GetType()))
                    {
                        object value = propertyDescriptor.GetValue(t);
                        if (value is ActivityDelegate activityDelegate)
                        {
                            if (activityDelegate.Handler is Activity handlerActivity)
                            {
                                catchBlock.Activity = ParseActivity(handlerActivity, root, root, root.Context, visited, cancellationToken);
                                childrenList.Add(catchBlock.Activity);

                            }
                        }
                        else
                        {
                            if (propertyDescriptor.Name.Equals("ExceptionType"))
                                catchBlock.ExceptionType = value.AsDynamic().FullName;
                            
                        }
                    }
                    return catchBlock;
                }).ToList();
            }

            if (tryCatch.Finally != null)
            {
                root.FinallyBlock = ParseActivity(tryCatch.Finally, root, root, root.Context, visited, cancellationToken);
                childrenList.Add(root.FinallyBlock);
            }

            return root;
        }

        /// <summary>
        /// Returns an empty list, never null, for a null or empty collection. DefaultValue holds
        /// the default expression as ParserUtils renders it.
        /// </summary>
        private List<VariableModel> GetVariableModelList(ICollection<Variable> variableList)
        {
            var result = new List<VariableModel>();
            if (variableList != null && variableList.Count > 0)
            {
                foreach (var variable in variableList)
                {
                    result.Add(new VariableModel
                    {
                        DisplayName = variable.Name,
                        Type = variable.Type.AssemblyQualifiedName,
                        DefaultValue = ParserUtils.GetExpression(variable.Default),
                    });
                }
            }

            return result;
        }

        /// <summary>
        /// The new model is registered in visited before transitions are parsed. A transition back
        /// to a state still being built, as in A to B back to A, therefore gets that same
        /// unfinished model, and the recursion ends. The state's context adds its variables to the
        /// machine's.
        /// </summary>
        private StateModel ParseState(State currentState, HashSet<IActivityModel> childrenSet, IStateMachineModel parentActivity, Dictionary<object, object> visited, CancellationToken cancellationToken)
        {
            // A second visit returns the existing model without parsing its entry, exit or
            // transitions again.
            if (visited.TryGetValue(currentState, out var parsedObject))
                return parsedObject as StateModel;
            cancellationToken.ThrowIfCancellationRequested();
            var stateMachineState = new StateModel();
            visited[currentState] = stateMachineState;
            stateMachineState.Variables = GetVariableModelList(currentState.Variables);
            var context = new ActivityContext
            {
                WorkflowArguments = parentActivity.Context.WorkflowArguments,
                Variables = parentActivity.Context.Variables.Union(stateMachineState.Variables).ToList()
            };
            stateMachineState.Context = context;
            if(currentState.Entry != null)
            {
                // Entry and exit activities take the state machine as parent and the state model
                // as immediate parent.
                stateMachineState.Entry = ParseActivity(currentState.Entry, parentActivity, stateMachineState, stateMachineState.Context, visited, cancellationToken);
                childrenSet.Add(stateMachineState.Entry);
            }
            if (currentState.Exit != null)
            {
                stateMachineState.Exit = ParseActivity(currentState.Exit, parentActivity, stateMachineState, stateMachineState.Context, visited, cancellationToken);
                childrenSet.Add(stateMachineState.Exit);
            }

            Type stateType = currentState.GetType();
            stateMachineState.Type = stateType.AssemblyQualifiedName;
            // A value from an Id property on the state type wins; the id behaviour fills in only
            // when no such property set one.
            foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(stateType))
                if (property.Name == "Id")
                    stateMachineState.Id = property.GetValue(currentState).ToString();
            stateMachineState.Id ??= _idBehavior.GetElementId(currentState);
            // Transitions are parsed after the state is registered and its id set, so targets
            // reached through them can point back to this model.
            stateMachineState.Transitions = GetTransitionList(currentState, childrenSet, parentActivity, stateMachineState, visited, cancellationToken);
            stateMachineState.DisplayName = currentState.DisplayName;
            stateMachineState.IsFinal = currentState.IsFinal;
            stateMachineState.Owner = parentActivity;
            return stateMachineState;
        }

        /// <summary>
        /// Each transition's action and trigger are parsed in the source state's context, with the
        /// machine as parent and the transition model as immediate parent. The target is resolved
        /// through ParseState, which on first reach parses that state and its own transitions in
        /// turn.
        /// </summary>
        private List<TransitionImpl> GetTransitionList (State currentState, HashSet<IActivityModel> childrenSet, IStateMachineModel parentActivity, StateModel model, Dictionary<object, object> visited, CancellationToken cancellationToken)
        {
            var transitionsList = new List<TransitionImpl>();
            if (currentState.Transitions != null && currentState.Transitions.Count > 0)
            {
                foreach (Transition transition in currentState.Transitions)
                {
                    TransitionImpl transitionModel = new TransitionImpl()
                    {
                        DisplayName = transition.DisplayName,
                        Condition = ParserUtils.ParseExpression(transition.Condition, "Condition")
                    };
                    if(transition.Action != null)
                    {
                        transitionModel.Action = ParseActivity(transition.Action, parentActivity, transitionModel, model.Context, visited, cancellationToken);
                        childrenSet.Add(transitionModel.Action);
                    }
                    if (transition.Trigger != null)
                    {
                        transitionModel.Trigger = ParseActivity(transition.Trigger, parentActivity, transitionModel, model.Context, visited, cancellationToken);
                        childrenSet.Add(transitionModel.Trigger);
                    }
                    if (transition.To != null)
                    {
                        transitionModel.To = ParseState(transition.To, childrenSet, parentActivity, visited, cancellationToken);
                    }
                    transitionModel.DisplayName = transition.DisplayName;
                    transitionModel.From = model;
                    transitionModel.Type = transition.GetType().AssemblyQualifiedName;
                    transitionsList.Add(transitionModel);
                }
            }
            return transitionsList;
        }

        /// <summary>
        /// Parses one flowchart node and, depth first, every node reachable from it. inConnection
        /// is the link the node was reached through, or null for nodes taken from the flowchart's
        /// own start node and list.
        /// </summary>
        private FlowNodeModel ParseNode(FlowNode currentNode, IConnection inConnection,
            IFlowchartModel parentActivity, Dictionary<object, object> visited, CancellationToken cancellationToken)
        {
            // A node already seen only gains the new incoming link; its outgoing links are not
            // followed again, which ends cycles.
            if (visited.TryGetValue(currentNode, out var parsedObject))
            {
                var nodeModel = parsedObject as FlowNodeModel;
                if (inConnection != null)
                    nodeModel.InConnections.Add(inConnection);
                return nodeModel;
            }
            cancellationToken.ThrowIfCancellationRequested();
            var model = new FlowNodeModel();

            // Builds the next node's incoming link from this node and the outgoing key, so that
            // node's InConnections name this node. Callers wrap the returned model in a second
            // connection for this node's OutConnections.
            IFlowNodeModel ParseNodeLocal(FlowNode nextNode, object outKey)
            {
                return ParseNode(nextNode, new ConnectionImpl(model, outKey), parentActivity, visited, cancellationToken);
            }

            // Registered before its links are followed. In a loop A to B back to A, B's link is
            // added to A's InConnections during that walk, before A's own incoming link, if any,
            // is added at the end.
            visited[currentNode] = model;
            var outConnections = new List<IConnection>();

            // A step parses its action and Next link, a decision its condition and two branches.
            // Any other generic node type is treated as a flow switch, and remaining node types
            // get no links or expression.
            if (currentNode is FlowStep flowStep)
                ParseFlowStep(flowStep, parentActivity, model, outConnections, visited, ParseNodeLocal, cancellationToken);
            else if (currentNode is FlowDecision flowDecision)
                ParseFlowDecision(flowDecision, model, outConnections, ParseNodeLocal);
            else if (currentNode.GetType().IsGenericType)
                ParseFlowSwitch(currentNode, model, outConnections, ParseNodeLocal);
            if (inConnection != null)
                model.InConnections.Add(inConnection);
            var nodeType = currentNode.GetType();
            // An Id property on the node type wins over the id behaviour, as for states.
            foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(nodeType))
                if (property.Name == "Id")
                    model.Id = property.GetValue(currentNode).ToString();
            model.Id ??= _idBehavior.GetElementId(currentNode);
            model.Type = nodeType.AssemblyQualifiedName;
            model.OutConnections = outConnections;
            model.Owner = parentActivity;
            return model;
        }

        /// <summary>
        /// FlowSwitch&lt;T&gt; is read through TypeDescriptor and dynamic access because T is
        /// unknown. Default becomes an outgoing link with a null key, and Expression becomes the
        /// node's expression text. Cases is split into its Keys and Values, which a dictionary
        /// enumerates in matching order, and zipped into one link per case keyed by the case key.
        /// </summary>
        private void ParseFlowSwitch(FlowNode currentNode, FlowNodeModel model, List<IConnection> outConnections,
            Func<FlowNode, object, IFlowNodeModel> parseLocal)
        {
            foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(currentNode.GetType()))
            {
                var val = property.GetValue(currentNode);
                if (val is FlowNode nextNode && property.Name == "Default")
                {
                    if (nextNode != null)
                        outConnections.Add(new ConnectionImpl(parseLocal(nextNode, null), null));
                }
                else if (val is ActivityWithResult activity && property.Name == "Expression")
                    model.Expression = ParserUtils.ParseExpression(activity, "Expression");
                else if (property.Name == "Cases")
                {
                    var keys = val.AsDynamic().Keys.RealObject as IEnumerable;
                    var nodes = val.AsDynamic().Values.RealObject as IEnumerable;
                    foreach (var (key, node) in keys.Cast<object>().Zip(nodes.Cast<object>(), (f, s)=>(f, s)))
                        outConnections.Add(new ConnectionImpl(parseLocal((FlowNode)node, key), key));
                }
            }

            model.DisplayName = currentNode.AsDynamic().DisplayName as string;
        }

        /// <summary>
        /// Links are keyed by the booleans true and false, which tells the two branches apart; a
        /// missing branch adds no link.
        /// </summary>
        private void ParseFlowDecision(FlowDecision flowDecision, FlowNodeModel model, List<IConnection> outConnections,
            Func<FlowNode, object, IFlowNodeModel> parseLocal)
        {
            if (flowDecision.Condition != null)
                model.Expression = ParserUtils.ParseExpression(flowDecision.Condition, "Condition");

            if (flowDecision.True != null)
                outConnections.Add(new ConnectionImpl(parseLocal(flowDecision.True, true), true));
            if (flowDecision.False != null)
                outConnections.Add(new ConnectionImpl(parseLocal(flowDecision.False, false), false));
            model.DisplayName = flowDecision.DisplayName;
        }

        /// <summary>
        /// The step's action is parsed with the flowchart as parent and the node model as immediate
        /// parent, in the flowchart's context. The node takes the action's display name, falling
        /// back to the step's own, and its next link is keyed by the string "Next".
        /// </summary>
        private void ParseFlowStep(FlowStep flowStep, IFlowchartModel parentActivity, FlowNodeModel model,
            List<IConnection> outConnections, Dictionary<object, object> visited, Func<FlowNode, object, IFlowNodeModel> parseLocal, CancellationToken cancellationToken)
        {
            if (flowStep.Action != null)
            {
                model.ChildActivity = ParseActivity(flowStep.Action, parentActivity, model, parentActivity.Context, visited, cancellationToken);
                model.DisplayName = model.ChildActivity?.DisplayName ?? flowStep.AsDynamic().DisplayName;
            }

            if (flowStep.Next != null)
                outConnections.Add(new ConnectionImpl(parseLocal(flowStep.Next, "Next"), "Next"));
        }

        /// <summary>
        /// Properties with an expandable converter become a tree of nested property and argument
        /// models, sorted into visible and internal lists by browsability as activity members are.
        /// Any other property keeps only its value's ToString text in DefinedExpression, null when
        /// the value is null. For example, a browsable property with an expandable converter and
        /// members A and B yields two nested models and no DefinedExpression.
        /// </summary>
        private PropertyModel ParsePropertyModel(PropertyDescriptor propertyDescriptor, object target)
        {
            var model = new PropertyModel
            {
                Name = propertyDescriptor.Name,
                DisplayName = propertyDescriptor.DisplayName,
                Type = propertyDescriptor.PropertyType.AssemblyQualifiedName
            };
            var childrenPropertyList = new List<IPropertyModel>();
            var childrenArgumentList = new List<IArgumentModel>();
            var childrenInternalPropertyList = new List<IPropertyModel>();
            var childrenInternalArgumentList = new List<IArgumentModel>();

            object propertyValue = propertyDescriptor.GetValue(target);

            void ParseNestedMembers()
            {
                foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(propertyValue))
                {
                    if (_argumentsParser.TryParseArguments(property, propertyValue, out var argumentModels))
                    {
                        if (!property.IsBrowsable)
                            childrenInternalArgumentList.AddRange(argumentModels);
                        else
                            childrenArgumentList.AddRange(argumentModels);
                    }
                    else
                    {
                        if (!property.IsBrowsable)
                            childrenInternalPropertyList.Add(ParsePropertyModel(property, propertyValue));
                        else
                            childrenPropertyList.Add(ParsePropertyModel(property, propertyValue));
                    }
                }
            }

            // Non-browsable properties are never expanded, even when their converter is
            // expandable.
            if (propertyDescriptor.IsBrowsable && ExpandableObjectConverterType.IsAssignableFrom(propertyDescriptor.Converter.GetType()))
            {
                ParseNestedMembers();
            }
            else
            {
                model.DefinedExpression = propertyValue?.ToString();
            }

            model.Properties = childrenPropertyList;
            model.Arguments = childrenArgumentList;
            model.InternalProperties = childrenInternalPropertyList;
            model.InternalArguments = childrenInternalArgumentList;

            return model;
        }
    }
}
