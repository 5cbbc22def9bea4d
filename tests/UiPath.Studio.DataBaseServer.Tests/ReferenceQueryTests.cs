/*
 * Runs the database server's reference, lookup and file-hash queries against a project of two
 * workflows written to disk. Every test starts with StartOnReferenceProject, which writes the
 * project metadata and both workflows, starts a server and runs Init. Init waits for the init
 * job's completion callback, so no query runs before it finishes. Most queries go through the
 * generic Query helper, while two tests call the server directly and check the job callbacks
 * recorded by _callback. Results are sorted with Order() wherever both files contribute, so the
 * assertions do not depend on the order in which the workflows are processed.
 */
using UiPath.Core.Activities;
using UiPath.Ipc;
using UiPath.Shared.Workflow;
using UiPath.Studio.Contracts.Variables;
using UiPath.Studio.DataBaseServer.Ipc.Models;
using UiPath.Studio.DataBaseServer.Shared.Interfaces;
using UiPath.Studio.DataBaseServer.Shared.Models.JobArgs;

namespace UiPath.Studio.DataBaseServer.Tests;

// The reference queries and the file-hash query, on a project of two workflows that use the activities of the
// stand-in activity package, loaded through Init's assemblies.
public sealed partial class DataBaseServerTests
{
    [Fact]
    public async Task FileReferenceQueriesGiveWhoInvokesAFileAndWhatAWorkflowInvokes()
    {
        var (server, main, helper) = await StartOnReferenceProject();

        // ReferencedFileName is the full path of Helper, while the results report invokers by bare
        // file name, as the assertions below show.
        var invokers = await Query<QueryFileReferencesResult>(server, new QueryFileReferencesArgs { Workflows = [main, helper], ReferencedFileName = helper });
        var invoked = await Query<QueryReferencedFilesResult>(server, new QueryReferencedFilesArgs { Workflows = [main, helper] });

        // Only Main invokes Helper, so exactly one invoker is expected, and its one reference is
        // the InvokeWorkflowFile activity "Run Helper".
        var invoker = Assert.Single(invokers);
        Assert.Equal(("Main.xaml", "Run Helper"), (invoker.InvokerFileName, Assert.Single(invoker.References).Activity.DisplayName));
        // Results are grouped by invoker, so Single selects Main's entry, whose only referenced
        // file is Helper.xaml.
        Assert.Equal(["Helper.xaml"], invoked.Single(r => r.InvokerFileName == "Main.xaml").References.Select(r => r.ReferencedFileName));
    }

    [Fact]
    public async Task ObjectReferencesQueryGivesTheObjectIdsUsedAllOrTheGivenOnes()
    {
        var (server, main, helper) = await StartOnReferenceProject();

        var all = await Query<QueryObjectReferencesResult>(server, new QueryObjectReferencesArgs { Workflows = [main, helper] });
        // Given References, only matching ids are kept, so "obj-login" from Main drops out and
        // only Helper's ClickObject remains.
        var given = await Query<QueryObjectReferencesResult>(server, new QueryObjectReferencesArgs { Workflows = [main, helper], References = ["obj-ok"] });

        // With no filter, every ObjectReference in both files appears: "obj-login" from Main and
        // "obj-ok" from Helper.
        Assert.Equal(["obj-login", "obj-ok"], all.SelectMany(r => r.References).Select(r => r.ObjectId).Order());
        var ok = Assert.Single(given.SelectMany(r => r.References));
        Assert.Equal(("Click OK", true), (ok.Activity.DisplayName, ok.HasSupportedContentValue));
    }

    [Fact]
    public async Task SyncObjectsQueryGivesTheActivitiesSupportingSyncObjects()
    {
        var (server, main, helper) = await StartOnReferenceProject();

        var results = await Query<QuerySyncObjectsResult>(server, new QuerySyncObjectsArgs { Workflows = [main, helper] });

        // Only the WaitSyncObject in Main names a sync object, so exactly one activity is found
        // across both files.
        Assert.Equal(["Wait Ready"], results.SelectMany(r => r.References).Select(r => r.Activity.DisplayName));
    }

    [Fact]
    public async Task ActivityReferencesQueryFindsAnActivityTypeInEachWorkflowUsingIt()
    {
        var (server, main, helper) = await StartOnReferenceProject();

        // Matching is by the full type name of ClickObject, so each workflow contributes its own
        // click activity.
        var results = await Query<QueryActivityReferencesResult>(server, new QueryActivityReferencesArgs { Workflows = [main, helper], ReferencedClassName = typeof(ClickObject).FullName });

        // The tuples sort by file name first, which puts Helper.xaml before Main.xaml.
        Assert.Equal([("Helper.xaml", "Click OK"), ("Main.xaml", "Click Login")],
            results.SelectMany(r => r.References.Select(a => (r.InvokerFileName, a.DisplayName))).Order());
    }

    [Fact]
    public async Task VariableReferencesQueryFindsUsagesOfArgumentsVariablesAndGlobalConstants()
    {
        var (server, main, helper) = await StartOnReferenceProject();

        // in_Name is declared in Main's x:Members and used only in Greet's Text, so Greet is its
        // one usage.
        var argument = await Query<QueryVariableReferencesResult>(server, new QueryVariableReferencesArgs { Workflows = [main], VariableName = "in_Name" });
        // ActivityId names Sequence_1, the scope that declares counter. The variable appears twice
        // in Count, in To and in Value, and once in Greet, giving "Count", "Count", "Greet".
        var variable = await Query<QueryVariableReferencesResult>(server, new QueryVariableReferencesArgs { Workflows = [main], VariableName = "counter", ActivityId = new CompositeActivityId("Sequence_1", "") });
        // Increment comes from GlobalVariables.json marked as a constant. It is used in Main's
        // Count value and in Helper's Steps text, so both files appear.
        var constant = await Query<QueryVariableReferencesResult>(server, new QueryVariableReferencesArgs { Workflows = [main, helper], VariableName = "Increment", VariableType = SearchableVariableType.GlobalConstant });

        Assert.Equal(["Greet"], argument.SelectMany(r => r.References).SelectMany(r => r.Usages).Select(u => u.Location.DisplayName));
        Assert.Equal(["Count", "Count", "Greet"], variable.SelectMany(r => r.References).SelectMany(r => r.Usages).Select(u => u.Location.DisplayName));
        Assert.Equal([("Helper.xaml", "Steps"), ("Main.xaml", "Count")],
            constant.SelectMany(r => r.References.SelectMany(v => v.Usages).Select(u => (r.InvokerFileName, u.Location.DisplayName))).Order());
    }

    [Fact]
    public async Task PackageBindingReferencesQueryGivesTheResourcesActivitiesBindTo()
    {
        var (server, main, _) = await StartOnReferenceProject();

        // The bindings metadata maps AddQueueItem to a "queue" binding whose key is read from its
        // QueueName property. "Queue Order", with QueueName "Orders", therefore yields the key
        // "Orders".
        var results = await Query<QueryPackageBindingReferencesResult>(server, new QueryPackageBindingReferencesArgs { Workflows = [main] });

        var binding = Assert.Single(results.SelectMany(r => r.References));
        Assert.Equal(("queue", "Orders", "Queue Order"), (binding.BindingType, binding.Key.Value, binding.ActivityDisplayName));
    }

    [Fact]
    public async Task TriggerModelQueryGivesTheTriggersAndNothingOnceTheFileIsDeleted()
    {
        var (server, _, helper) = await StartOnReferenceProject();

        // The model is read before the file is deleted.
        var trigger = Assert.Single(Assert.Single(await Query<QueryTriggerModelResult>(server, new QueryTriggerModelArgs { Workflows = [helper] })).TriggerModels);
        File.Delete(helper);

        // The three fields come from Helper's three trigger kinds: TimeTrigger supplies the local
        // id, TriggerScope the start, and QueueItemTrigger the integration.
        Assert.Equal(("morning", "Triggers", "New Order"), (trigger.Local.TriggerId, trigger.Start.DisplayName, trigger.Integration.DisplayName));
        // Once the file is gone, the same query yields no entries rather than failing.
        Assert.Empty(await Query<QueryTriggerModelResult>(server, new QueryTriggerModelArgs { Workflows = [helper] }));
    }

    [Fact]
    public async Task JsonRecordQueryGivesTheStoredRecordsOfAKey()
    {
        var (server, main, _) = await StartOnReferenceProject();

        // The key is requested for Main only, and one stored record comes back under that file
        // name.
        var result = Assert.Single(await Query<QueryJsonRecordResult>(server, new QueryJsonRecordArgs { Workflows = [main], Keys = ["storage:login.png"] }));

        Assert.Equal(("Main.xaml", "storage:login.png"), (result.FileName, result.Key));
        Assert.Contains("\"BucketName\":\"ScreenPlay\"", result.JsonValue);
    }

    [Fact]
    public async Task FileHashQueryGivesTheStoredHashWhichChangesWithTheFile()
    {
        var (server, main, _) = await StartOnReferenceProject();

        var before = Assert.Single(await Query<QueryFileHashResult>(server, new QueryFileHashArgs { Workflows = [main] }));
        // Renaming Greet changes the file's content and so its hash.
        File.WriteAllText(main, File.ReadAllText(main).Replace("Greet", "Say hello"));
        // The write time is moved a minute ahead so it differs from the time seen at Init, even if
        // the rewrite lands within the same clock tick as the original write.
        File.SetLastWriteTimeUtc(main, DateTime.UtcNow.AddMinutes(1));
        var after = Assert.Single(await Query<QueryFileHashResult>(server, new QueryFileHashArgs { Workflows = [main] }));

        Assert.Equal("Main.xaml", before.FileName);
        Assert.NotEmpty(before.Hash);
        Assert.NotEqual(before.Hash, after.Hash);
    }

    [Fact]
    public async Task WrappedArgsRunTheirQueryAndOtherArgsGiveFalse()
    {
        var (server, main, helper) = await StartOnReferenceProject();
        var jobId = Guid.NewGuid();

        // A wrapped query returns true, and its job completes through OnJobCompleted with the
        // caller's job id.
        Assert.True(await server.QueryWithWrappedArgs(jobId, new DatabaseArgsIpcWrapper(new QueryReferencedFilesArgs { Workflows = [main, helper] })));
        Assert.Equal(jobId, await _callback.WaitFor(nameof(IDataBaseIpcCallback.OnJobCompleted)));
        // Wrapped Init args are not a query, so the call gives false.
        Assert.False(await server.QueryWithWrappedArgs(Guid.NewGuid(), new DatabaseArgsIpcWrapper(InitArgs(_project))));

        // Only Main invokes a file, so the job records a single result, Main's entry.
        Assert.Equal("Main.xaml", Assert.IsType<QueryReferencedFilesResult>(Assert.Single(_callback.Results(jobId))).InvokerFileName);
    }

    [Fact]
    public async Task ArgsNoJobHandlesEndInTheJobsExceptionAndTheServerStaysUsable()
    {
        var (server, main, helper) = await StartOnReferenceProject();
        var jobId = Guid.NewGuid();

        // The parse args have no query handler. The resulting NotImplementedException reaches the
        // caller as a RemoteException carrying the exception's type name.
        var error = await Assert.ThrowsAsync<RemoteException>(() => server.Query(jobId, new DataBaseParseArgs { Workflows = [main] }));

        // WaitFor returns an object; for OnJobException it holds the job id and the exception,
        // hence the cast to a tuple.
        var (id, exception) = ((Guid, Exception))await _callback.WaitFor(nameof(IDataBaseIpcCallback.OnJobException));
        Assert.Equal((jobId, typeof(NotImplementedException).FullName), (id, error.Type));
        Assert.IsType<NotImplementedException>(exception);
        // After the failed job, the same server still answers queries and can pause database
        // access within Timeout.
        Assert.Single(await Query<QueryReferencedFilesResult>(server, new QueryReferencedFilesArgs { Workflows = [main, helper] }));
        Assert.True(await server.PauseDatabaseAccess().WaitAsync(Timeout));
    }

    /// <summary>
    /// Init loads the assembly holding ClickObject so that the custom activities in the workflow
    /// XAML can be resolved, then waits for the init job's completion before returning.
    /// </summary>
    private async Task Init(IDataBaseIpcService server)
    {
        var args = InitArgs(_project);
        args.Assemblies = [typeof(ClickObject).Assembly.Location];
        await server.Init(Guid.NewGuid(), args);
        await _callback.WaitFor(nameof(IDataBaseIpcCallback.OnJobCompleted));
    }

    // Main invokes Helper by its file name, uses its argument, its variable and a global constant in expressions,
    // clicks an object, waits on a sync object, adds to a bound queue and names a stored image; Helper has the three
    // kinds of trigger, clicks another object and uses the global constant.
    private async Task<(IDataBaseIpcService Server, string Main, string Helper)> StartOnReferenceProject()
    {
        // Project metadata lives under .project; the global variables file declares Increment as a
        // constant Int32 used by both workflows.
        Directory.CreateDirectory(Path.Combine(_project, ".project"));
        Write(".project/GlobalVariables.json", """[ { "Name": "Increment", "Type": "System.Int32", "Constant": true } ]""");
        Write(".project/PackageBindingsMetadata.json", """
            { "ActivityBindings": { "UiPath.Core.Activities.AddQueueItem": [ { "Type": "queue",
              "Key": { "ValueSource": "Property", "Value": "QueueName" }, "Values": { "name": { "ValueSource": "Property", "Value": "QueueName" } } } ] } }
            """);
        // Main also declares in_Name as an argument through the extra members passed to Workflow.
        // IdRef values such as Sequence_1 and ClickObject_1 repeat in Helper, so activity ids are
        // only unique within a file.
        var main = Write("Main.xaml", Workflow("Main", """
            <Sequence DisplayName="Main Sequence" sap2010:WorkflowViewState.IdRef="Sequence_1">
              <Sequence.Variables>
                <Variable x:TypeArguments="x:Int32" Name="counter" />
                <Variable x:TypeArguments="ui:ScreenPlayImage" Name="loginImage" Default="[&quot;login.png&quot;]" />
              </Sequence.Variables>
              <Assign DisplayName="Count" sap2010:WorkflowViewState.IdRef="Assign_1">
                <Assign.To><OutArgument x:TypeArguments="x:Int32">[counter]</OutArgument></Assign.To>
                <Assign.Value><InArgument x:TypeArguments="x:Int32">[counter + GlobalConstants.Increment]</InArgument></Assign.Value>
              </Assign>
              <WriteLine DisplayName="Greet" Text="[in_Name + counter.ToString()]" sap2010:WorkflowViewState.IdRef="WriteLine_1" />
              <ui:InvokeWorkflowFile DisplayName="Run Helper" WorkflowFileName="Helper.xaml" sap2010:WorkflowViewState.IdRef="InvokeWorkflowFile_1" />
              <ui:ClickObject DisplayName="Click Login" ObjectReference="obj-login" sap2010:WorkflowViewState.IdRef="ClickObject_1" />
              <ui:WaitSyncObject DisplayName="Wait Ready" SyncObject="ready" sap2010:WorkflowViewState.IdRef="WaitSyncObject_1" />
              <ui:AddQueueItem DisplayName="Queue Order" QueueName="Orders" sap2010:WorkflowViewState.IdRef="AddQueueItem_1" />
            </Sequence>
            """, """<x:Members><x:Property Name="in_Name" Type="InArgument(x:String)" /></x:Members>"""));
        var helper = Write("Helper.xaml", Workflow("Helper", """
            <Sequence DisplayName="Helper Sequence" sap2010:WorkflowViewState.IdRef="Sequence_1">
              <ui:TimeTrigger DisplayName="Every Morning" TriggerId="morning" sap2010:WorkflowViewState.IdRef="TimeTrigger_1" />
              <ui:TriggerScope DisplayName="Triggers" sap2010:WorkflowViewState.IdRef="TriggerScope_1" />
              <ui:QueueItemTrigger DisplayName="New Order" sap2010:WorkflowViewState.IdRef="QueueItemTrigger_1" />
              <ui:ClickObject DisplayName="Click OK" ObjectReference="obj-ok" sap2010:WorkflowViewState.IdRef="ClickObject_1" />
              <WriteLine DisplayName="Steps" Text="[GlobalConstants.Increment.ToString()]" sap2010:WorkflowViewState.IdRef="WriteLine_1" />
            </Sequence>
            """));
        // The server starts only after both workflows and the metadata are written, so Init sees
        // the whole project.
        var server = await Start();
        await Init(server);
        return (server, main, helper);
    }
}
