/*
 * Turns a workflow file into a WorkflowModel. It loads the file as a DynamicActivity, fills in
 * file-level data, builds the activity tree through the base parser, then scans the finished tree
 * for trigger activities. While the base parser walks each activity, ParseHook adds extra data:
 * object references, sync-object support, package bindings and a type id. Package bindings come
 * from metadata definitions whose values are resolved against the activity model's arguments and
 * properties. Argument values that the expression service reports as containing non-literal tokens
 * are dropped. Platform checks go through a platform wrapper that is created lazily on first use.
 */
using System;
using System.Activities;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO.Abstractions;
using System.Linq;
using System.Runtime;
using System.Threading;
using System.Xml.XPath;
using UiPath.Shared;
using UiPath.Shared.Extensions;
using UiPath.Studio.App;
using UiPath.Studio.Platform.Contracts;
using UiPath.Studio.Workflow.Shared.Services;
using UiPath.Studio.Workflow.Shared.Utilities;
using UiPath.StudioWeb.StudioCommon.Bindings.Json;
using UiPath.Studio.ObjectBrowser.Core.Enums;
using UiPath.Studio.Workflow.Shared.ActivitiesMetadata;
using UiPath.Studio.Activities.Api;
using UiPath.Studio.Activities.Api.Expressions;
using UiPath.Studio.Activities.Api.PackageBindings;
using UiPath.Studio.Activities.Api.ProjectProperties;
using UiPath.Studio.Analyzer.Models;
using UiPath.Studio.Contracts;
using UiPath.Studio.DataBaseServer.Services.Interfaces;
using UiPath.Studio.DataBaseServer.Services.Workflow.Interfaces;
using UiPath.Studio.DataBaseServer.Shared.Models.Workflow;
using UiPath.Studio.DataBaseServer.Shared.Models.Workflow.Activity;
using UiPath.Studio.DataBaseServer.Shared.Models.Workflow.Activity.Interfaces;
using UiPath.Studio.DataBaseServer.Models;
using UiPath.Studio.DataBaseServer.Shared.Parser;
using UiPath.Studio.ObjectBrowser.Core.Interfaces;
using UiPath.Studio.Workflow.Shared;
using UiPath.WorkflowProcessor.Common;
using UiPath.WorkflowProcessor.Common.Services.Interfaces;
using XamlObjectWriterException = System.Xaml.XamlObjectWriterException;

namespace UiPath.Studio.DataBaseServer.Services.Workflow
{
    internal sealed class DbWorkflowParser : WorkflowParser, IDbParser
    {
        /// <summary>
        /// Name of the member whose defined expression becomes the id of a local trigger.
        /// </summary>
        private const string TriggerIdPropertyName = "TriggerId";
        /// <summary>
        /// Used in two ways: as a special source name in binding definitions, and as the member
        /// name that HandleDisplayNameProperty looks for.
        /// </summary>
        private const string DisplayNamePropertyName = "DisplayName";

        private readonly IFileLoader _fileLoader;
        private readonly IFileSystem _fileSystem;
        private readonly IActivityObjectInspector _activityObjectInspector;
        private readonly Lazy<IPlatformWrapper> _platformWrapper;
        private readonly IPackageBindingsMetadataRepository _packageBindingsMetadataRepository;
        private readonly IWorkflowParserIdBehavior _parserBehavior;
        private readonly Func<IXamlHashingService> _xamlHashingServiceFactory;
        private readonly IExpressionService _expressionService;
        private readonly IActivityMetadataRepository _activityMetadataRepository;


        public DbWorkflowParser(IFileSystem fileSystem, IFileLoader fileLoader,
                              IActivityObjectInspector activityObjectInspector,
                              IPlatformDependentServicesFactory platformDependentServicesFactory,
                              IPackageBindingsMetadataRepository packageBindingsMetadataRepository,
                              IWorkflowParserIdBehavior parserBehavior,
                              Func<IXamlHashingService> xamlHashingServiceFactory,
                              IExpressionService expressionService,
                              IActivityMetadataRepository activityMetadataRepository)
            : base(parserBehavior)
        {
            _fileLoader = fileLoader;
            _fileSystem = fileSystem;
            _activityObjectInspector = activityObjectInspector;
            // The factory is not called until a check first reads Value, so a parse that never
            // reaches a platform check never creates the wrapper.
            _platformWrapper = new Lazy<IPlatformWrapper>(() => platformDependentServicesFactory.CreatePlatformWrapper());
            _packageBindingsMetadataRepository = packageBindingsMetadataRepository;
            _parserBehavior = parserBehavior;
            _xamlHashingServiceFactory = xamlHashingServiceFactory;
            _expressionService = expressionService;
            _activityMetadataRepository = activityMetadataRepository;
        }

        public WorkflowModel Parse(string fileName, string projectDirectory, CancellationToken cancellationToken)
        {
            // Loading happens outside the try blocks, so loader exceptions reach the caller
            // unwrapped rather than as ParseException.
            var dynamicActivity = _fileLoader.LoadFile(fileName);
            var model = InitializeWithProjectContext(fileName, projectDirectory, dynamicActivity);

            if (dynamicActivity.Implementation == null)
            {
                //if the activity has no implementation it's presumed to be a custom persisted activity
                return model;
            }

            Activity root = null;
            try
            {
                // Implementation is a factory delegate, and calling it builds the root activity
                // from the loaded XAML.
                root = dynamicActivity.Implementation();
            }
            catch (XamlObjectWriterException e)
            {
                // XamlObjectWriterException gets the file-load message built from its Message,
                // falling back to the full ToString when Message is null.
                throw new ParseException(string.Format(LocalizationResources.strings.FileLoadErrorWithReason, fileName, e.Message?.ToString() ?? e.ToString()), e);
            }
            catch (Exception e)
            {
                throw new ParseException(string.Format(LocalizationResources.strings.ParserGenericError, fileName, e.ToString()), e);
            }

            if (root == null)
            {
                throw new ParseException(string.Format(LocalizationResources.strings.ParserFileEmpty, fileName));
            }

            try
            {
                // Carrying the workflow's arguments in the context lets nested activities be
                // parsed against them.
                var context = new ActivityContext
                {
                    WorkflowArguments = model.Arguments
                };

                // Cancellation is checked once here; the same token also goes into
                // parseWorkflowContext for use during the tree walk.
                cancellationToken.ThrowIfCancellationRequested();

                var parseWorkflowContext = new WorkflowParseContext
                {
                    CancellationToken = cancellationToken
                };

                // The parse runs through MetadataUtils, configured with a memory watchdog and
                // XamlObjectWriterException as its exception type. The async call is blocked on
                // with GetAwaiter().GetResult() so that Parse stays synchronous. model.Root is
                // assigned inside the delegate.
                new MetadataUtils(new MemoryWatchdog(new DeviceMemoryInfo()), new[] { typeof(XamlObjectWriterException) })
                    .ExecuteWithMetadataStoreExceptionRetryAsync(() => 
                        model.Root = ParseActivity(root: root, parentInfo: null, parentProperty: null, context: context, parseWorkflowContext: parseWorkflowContext)
                    ).GetAwaiter().GetResult();

                System.Diagnostics.Trace.WriteLine(string.Format(LocalizationResources.strings.ParsedSuccess, fileName));
            }
            catch (Exception e)
            {
                // A cancellation raised above also lands here and is rethrown as ParseException
                // rather than as an OperationCanceledException.
                throw new ParseException(string.Format(LocalizationResources.strings.ParserGenericError, fileName, e.ToString()), e);
            }
            
            // This needs model.Root to be set, because it traverses the parsed tree. It sits
            // outside the try, so its exceptions are not wrapped.
            ParseTriggers(model);

            return model;
        }
        
        private void ParseTriggers(WorkflowModel workflowModel)
        {
            // The same three predicates are evaluated again in the loop below, with the
            // local-trigger check first, so an activity matching several is classified as local.
            var triggerActivities = TreeHelper.Traverse(workflowModel.Root, n => n.Children,
                                                  a => IsLocalTriggerActivity(a)
                                                           || IsStartTriggersActivity(a)
                                                           || IsIntegrationTriggerActivity(a))
                                                  .ToList();

            foreach (var activity in triggerActivities)
            {
                if (IsLocalTriggerActivity(activity))
                {
                    // Public and internal properties are both searched for the TriggerId member,
                    // and its defined expression is used as the id; without that member no local
                    // trigger is recorded.
                    var triggerId =
                        activity?.Properties?.Concat(activity?.InternalProperties ?? Enumerable.Empty<IPropertyModel>())?.OfType<IMemberModelInternal>()
                            ?.FirstOrDefault(p => p.Name == TriggerIdPropertyName)?.DefinedExpression;

                    if (triggerId != null)
                    {
                        // Each match overwrites the previous one, so with several trigger
                        // activities of one kind the last in traversal order wins.
                        workflowModel.TriggerModel.Local = new LocalTriggerModel(triggerId, activity.DisplayName);
                    }
                }
                else if (IsStartTriggersActivity(activity))
                {
                    workflowModel.TriggerModel.Start = new StartTriggersModel(activity.DisplayName);
                }
                else if (IsIntegrationTriggerActivity(activity))
                {
                    workflowModel.TriggerModel.Integration = new IntegrationTriggerModel(activity.DisplayName);
                }
            }
        }

        private bool IsIntegrationTriggerActivity(IActivityModel a)
        {
            // throwOnError is false, so an unresolvable type name yields false instead of
            // throwing.
            var type = Type.GetType(a.Type, false);
            if (type == null) return false;
            if(_activityMetadataRepository.TryGet(type.FullName, out var metadata))
                return metadata?.Tags?.Any(t => t.StartsWith("Trigger.")) == true;
            return false;
        }

        private bool IsLocalTriggerActivity(IActivityModel obj)
        {
            // The platform, its local-trigger service and the activity's type must all pass before
            // the parent is examined.
            if (_platformWrapper?.Value?.IsSupported() != true ||
                _platformWrapper?.Value.LocalTriggersService.IsSupported() != true ||
                !_platformWrapper.Value.LocalTriggersService.IsLocalTrigger(obj.Type.GetTypeSafe()))
            {
                return false;
            }

            // An activity with no parent, such as the root, is never a local trigger.
            if (obj.Parent?.Type == null)
            {
                return false;
            }
            
            //non-custom flowchart parent type string is `System.Activities.Statements.Sequence`
            if (obj.Parent.Type == typeof(System.Activities.Statements.Sequence).AssemblyQualifiedName)
            {
                // A direct child of a Sequence qualifies by an exact assembly-qualified name
                // match.
                return true;
            }

            // Otherwise the parent's type is resolved and only its simple name is compared.
            var type = Type.GetType(obj.Parent.Type, false);
            if (type == null)
            {
                return false;
            }

            //custom flowchart parent type string is just `Flowchart`
            if (Constants.IsKnownFlowchartSimpleName(type.Name))
            {
                return true;
            }

            return false;
        }
        
        /// <summary>
        /// Unlike local triggers, start triggers are recognised by type alone, with no check on the
        /// parent.
        /// </summary>
        private bool IsStartTriggersActivity(IActivityModel obj)
        {
            if (_platformWrapper?.Value?.IsSupported() != true ||
                _platformWrapper?.Value.LocalTriggersService.IsSupported() != true)
            {
                return false;
            }

            return _platformWrapper.Value.LocalTriggersService.IsStartTriggers(obj.Type.GetTypeSafe());
        }

        protected override void ParseHook(Activity activity, ActivityModel model)
        {
            // The base hook runs first, then the four additions in a fixed order; each sets
            // separate fields of the model.
            base.ParseHook(activity, model);
            ParseObjectReferences(activity, model);
            ParseSyncObjects(activity, model);
            ParsePackageBinding(activity, model);
            ParseUiPathActivityTypeId(activity, model);
        }

        private void ParseUiPathActivityTypeId(Activity activity, ActivityModel model)
        {
            if (_platformWrapper?.Value?.IsSupported() != true)
            {
                return;
            }

            // If ActivityFactoryHelper is null or returns no id, UiPathActivityTypeId is left as
            // it was.
            var typeId = _platformWrapper.Value.ActivityFactoryHelper?.TryGetTypeId(activity);

            if (typeId != null)
            {
                model.UiPathActivityTypeId = typeId;
            }
        }

        private void ParseSyncObjects(Activity activity, ActivityModel model)
        {
            if (!_activityObjectInspector.HasSyncActivitySupport())
            {
                return;
            }

            // Exceptions from the inspector's unsafe calls are traced and swallowed, so the flag
            // stays false and the parse continues.
            try
            {
                if (_activityObjectInspector.HasSyncObjectsUnsafe(activity))
                {
                    model.SupportsSyncObjects = true;
                }
            }
            catch (Exception ex)
            {
                ex.Trace();
            }
        }

        private void ParseObjectReferences(Activity activity, ActivityModel model)
        {
            if (!_activityObjectInspector.HasActivitySupport())
            {
                return;
            }

            try
            {
                // If a later call throws, SupportsObjectReferences is already true while the
                // remaining fields stay unset.
                if (_activityObjectInspector.HasObjectReferencesUnsafe(activity))
                {
                    model.SupportsObjectReferences = true;
                    var references = _activityObjectInspector.GetObjectReferencesUnsafe(activity);
                    if (references?.Length > 0)
                    {
                        // Duplicates are removed; a null or empty array leaves ObjectReferences
                        // untouched.
                        model.ObjectReferences = references.Distinct().ToList();
                    }

                    model.SupportedObjectBrowserContent = _activityObjectInspector.GetSupportedContentUnsafe(activity);
                    model.HasObjectBrowserContentValue = _activityObjectInspector.HasContentUnsafe(activity);
                }
            }
            catch (Exception ex)
            {
                ex.Trace();
            }
        }

        private void ParsePackageBinding(Activity activity, ActivityModel activityModel)
        {
            // Definitions are looked up by the activity's runtime type; when none exist,
            // PackageBindings is not assigned.
            if (!_packageBindingsMetadataRepository.TryGetPackageBindingMetadatas(activity.GetType(),
                        out var packageBindings))
            {
                return;
            }

            var properties = new List<PackageBindingModel>();
            foreach (var sourceDef in packageBindings)
            {
                // Each top-level definition is merged, then turned into a model. A null model
                // skips its sub-bindings as well, because the continue comes before the inner
                // loop.
                var mergedDef = MergeDefFromInstance(activityModel, sourceDef);
                var model = GetModel(activityModel, mergedDef);

                if (model == null)
                {
                    continue;
                }

                properties.Add(model);

                // Sub-bindings are read from the merged definition, so a merge can add or replace
                // them.
                foreach (var subSourceDef in mergedDef.SubBindings ?? Enumerable.Empty<BindingDef>())
                {
                    var subMergedDef = MergeDefFromInstance(activityModel, subSourceDef);
                    var subModel = GetModel(activityModel, subMergedDef);

                    if (subModel == null)
                    {
                        continue;
                    }

                    // This links a sub-binding to its parent. For example, a parent of binding
                    // type T with key K gives "T.K", and a missing key gives "T.".
                    subModel.MetadataV2.Add(new PackageBindingProperty()
                    {
                        Name = "ParentResourceKey",
                        Value = FormatParentResourceKey(model.BindingType, model.Key?.Value)
                    });
                    
                    properties.Add(subModel);
                }
            }

            activityModel.PackageBindings = properties;
        }

        private BindingDef MergeDefFromInstance(ActivityModel activityModel, BindingDef def)
        {
            // FromInstanceProperty names a property whose defined expression holds data that
            // LoadAndMergeFrom merges into the definition; without it the definition is used
            // unchanged.
            if (string.IsNullOrWhiteSpace(def.FromInstanceProperty))
            {
                return def;
            }

            try
            {
                // Only public Properties are searched here, not InternalProperties.
                var mergeFrom = activityModel.Properties
                    .Select(a => a as IMemberModelInternal)
                    .FirstOrDefault(a => a?.Name == def.FromInstanceProperty)?.DefinedExpression;

                if (String.IsNullOrWhiteSpace(mergeFrom))
                {
                    return def;
                }

                return def.LoadAndMergeFrom(mergeFrom);
            }
            catch (Exception ex)
            {
                // Any failure, including a null Properties list, is traced and the unmerged
                // definition is returned.
                ex.Trace();
                return def;
            }
        }

        private static string FormatParentResourceKey(string bindingType, string keyValue)
        {
            return bindingType + "." + keyValue;
        }

        private PackageBindingModel GetModel(ActivityModel activityModel, BindingDef def)
        {
            // PublishNullValues applies only to Values; Arguments, Key and Description are always
            // parsed with null values dropped.
            var publishNullValues = def.PublishNullValues ?? false;
            var properties = ParseProperties(activityModel, def.Values, publishNullValues);

            // A definition without Values always yields a model. One with Values yields none if
            // nothing resolves; for example, Values {A, B} with neither A nor B resolving returns
            // null.
            var allowModelWithEmptyProperties = def.Values?.Any() != true;
            if (!allowModelWithEmptyProperties && !properties.Any())
            {
                return null;
            }

            return new PackageBindingModel()
            {
                ActivityDisplayName = activityModel.DisplayName,
                ActivityId = activityModel.Id,
                BindingType = def.Type,
                Properties = properties,
                MetadataV2 = ParseProperties(activityModel, def.Arguments),
                Key = ParseProperty(activityModel, def.Key),
                Description = ParseProperty(activityModel, def.Description)
            };
        }

        private PackageBindingProperty ParseProperty(ActivityModel activityModel, ValueDef propDef, bool allowNullValues = false)
        {
            // The single definition is wrapped under an empty key and the first result is
            // returned, so a null or unresolved definition gives null.
            var properties = ParseProperties(activityModel, new Dictionary<string, ValueDef> { { "",  propDef } }, allowNullValues);
            return properties.FirstOrDefault();
        }

        private IList<PackageBindingProperty> ParseProperties(ActivityModel activityModel, IEnumerable<KeyValuePair<string, ValueDef>> defs, bool allowNullValues = false)
        {
            var packageBindingPropertyDictionary = new Dictionary<string, PackageBindingProperty>();

            if (defs != null)
            {
                // Arguments are processed first and properties second, both into the same
                // dictionary keyed by definition key. A property entry therefore replaces an
                // argument entry with the same key. Literal definitions do not depend on members,
                // so they are written in both passes and the property pass's entry remains.
                var allArgumentProperties = (activityModel.Arguments ?? Enumerable.Empty<IArgumentModel>()).Union(activityModel.InternalArguments ?? Enumerable.Empty<IArgumentModel>());
                PopulateProperties(activityModel, packageBindingPropertyDictionary, defs,
                    allArgumentProperties.Select(p => p as IMemberModelInternal), isArgument: true, allowNullValues);

                var allProperties = (activityModel.Properties ?? Enumerable.Empty<IPropertyModel>()).Union(activityModel.InternalProperties ?? Enumerable.Empty<IPropertyModel>());
                PopulateProperties(activityModel, packageBindingPropertyDictionary, defs,
                    allProperties.Select(p => p as IMemberModelInternal), isArgument: false, allowNullValues);
            }

            return packageBindingPropertyDictionary.Values.ToList();
        }

        private void PopulateProperties(
            ActivityModel activityModel,
            Dictionary<string, PackageBindingProperty> packageBindingPropertyDictionary,
            IEnumerable<KeyValuePair<string, ValueDef>> defs,
            IEnumerable<IMemberModelInternal> values,
            bool isArgument,
            bool allowNullValues)
        {
            // Exactly one DisplayName member gives its defined expression; zero or several fall
            // back to the model's DisplayName.
            string HandleDisplayNameProperty(ActivityModel a, IEnumerable<IMemberModelInternal> matches)
            {
                // A member is matched by Name, or by DisplayName when Name is null.
                var displayNameDefinitions = matches.Where(i => (i?.Name ?? i?.DisplayName) == DisplayNamePropertyName).ToList();
                if (displayNameDefinitions.Count != 1)
                {
                    return a.DisplayName;
                }

                return displayNameDefinitions.First().DefinedExpression;
            }

            if (defs == null)
            {
                return;
            }

            foreach (var def in defs)
            {
                if (def.Value == null)
                {
                    continue;
                }

                string value;
                // A literal definition supplies the value itself; any other definition names the
                // member to read.
                if (def.Value.ValueSource == ValueSource.Literal)
                {
                    value = def.Value.Value;
                }
                else if (def.Value.Value == DisplayNamePropertyName)
                {
                    value = HandleDisplayNameProperty(activityModel, values);
                }
                else
                {
                    // A named member that is not present skips the definition entirely.
                    var match = values.FirstOrDefault(i => (i?.Name ?? i?.DisplayName) == def.Value.Value);
                    if (match == null)
                    {
                        continue;
                    }

                    value = match.DefinedExpression;
                }

                if (value == null && !allowNullValues)
                {
                    continue;
                }

                // The project's expression language is used, with VB as the default when there is
                // no project or no language set.
                string expressionLanguage = activityModel.Context.Project?.ExpressionLanguage ?? ExpressionLanguage.VB.ToString();
                // Only argument values can count as expressions, and those are skipped, so every
                // stored entry has IsExpression false.
                var isExpression = IsExpressionBinding(value, isArgument, expressionLanguage);
                if (isExpression)
                {
                    continue; // Ignore expressions
                }

                // Trim removes all leading and trailing quote characters; for example, "\"abc\""
                // becomes abc.
                value = value?.Trim('"'); // Remove "" for literal strings

                var packageBindingProperty = new PackageBindingProperty
                {
                    Name = def.Key,
                    Value = value,
                    IsArgument = isArgument,
                    IsExpression = isExpression
                };

                // For member-sourced values the source member name is recorded. Display name and
                // description come from attributes on the activity type's CLR property of that
                // name, and are null when an attribute is missing.
                if (def.Value.ValueSource != ValueSource.Literal)
                {
                    packageBindingProperty.MappedPropertyName = def.Value.Value;

                    var property = activityModel.Type.GetTypeSafe()?.GetProperty(def.Value.Value);
                    if (property != default)
                    {
                        packageBindingProperty.DisplayName =
                            Attribute.GetCustomAttribute(property, typeof(DisplayNameAttribute)) is DisplayNameAttribute
                                displayName
                                ? displayName.DisplayName
                                : default;

                        packageBindingProperty.Description =
                            Attribute.GetCustomAttribute(property, typeof(DescriptionAttribute)) is DescriptionAttribute
                                description
                                ? description.Description
                                : default;
                    }
                }

                // The indexer assignment means a later match for the same key replaces the earlier
                // one instead of throwing.
                packageBindingPropertyDictionary[def.Key] = packageBindingProperty;
            }
        }

        private WorkflowModel InitializeWithProjectContext(string fileName, string projectDirectory, DynamicActivity dynamicActivity)
        {
            var model = InitializeModel(dynamicActivity);
            // For example, "Main.xaml" gives the display name "Main".
            model.DisplayName = _fileSystem.Path.GetFileNameWithoutExtension(fileName);
            model.RelativePath = fileName.MakeRelative(projectDirectory).EnforcePrimaryDirectorySeparator();
            // A fresh hashing service is obtained from the factory for each file, and its result
            // is stored as an array.
            model.FileHash = _xamlHashingServiceFactory().ComputeHash(fileName).ToArray();

            return model;
        }

        private bool IsExpressionBinding(string value, bool isArgument, string expressionLanguage)
        {
            // Property values are never treated as expressions.
            if (!isArgument)
            {
                return false;
            }

            // The value counts as an expression if any token is not of type "LiteralUsage"; an
            // empty token list makes it a literal.
            return _expressionService
                .GetIdentifierAndLiteralList(value, expressionLanguage)
                .Any(t => t.TokenType != "LiteralUsage");
        }
      }
}
