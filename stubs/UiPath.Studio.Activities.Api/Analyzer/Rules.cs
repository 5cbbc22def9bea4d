// Stand-in for the analyzer SDK's rule model: inspectors (rules, counters, metadata) that a rule package
// registers, and the results and messages their inspection functions return.
using System.Diagnostics;
using UiPath.Studio.Analyzer.Models;

namespace UiPath.Studio.Activities.Api.Analyzer.Rules;

/// <summary>A value a user may set on a rule or counter.</summary>
public sealed class Parameter
{
    public string Value { get; set; }
    public string DefaultValue { get; set; }
    public string LocalizedDisplayName { get; set; }
    public string ConstraintRegex { get; set; }
}

/// <summary>What rules, counters and metadata have in common.</summary>
public abstract class AnalyzerInspector
{
    protected AnalyzerInspector(string name, string id)
    {
        Name = name;
        Id = id;
    }

    public string Id { get; set; }
    public string Name { get; set; }
    /// <summary>The profiles' scopes the inspector runs in; null means the development scope only.</summary>
    public List<string> ApplicableScopes { get; set; }
    public string DocumentationLink { get; set; }
    public bool DefaultIsEnabled { get; set; } = true;
    public Dictionary<string, Parameter> Parameters { get; set; } = new();
}

public abstract class Rule : AnalyzerInspector
{
    protected Rule(string name, string id) : base(name, id) { }

    public string RecommendationMessage { get; set; }
    public TraceLevel ErrorLevel { get; set; }
    public TraceLevel DefaultErrorLevel { get; set; }
}

public class Rule<T> : Rule where T : IInspectionObject
{
    public Rule(string name, string id, Func<T, Rule, InspectionResult> inspect) : base(name, id) => Inspect = inspect;

    public Func<T, Rule, InspectionResult> Inspect { get; set; }
}

public abstract class Counter : AnalyzerInspector
{
    protected Counter(string name, string id) : base(name, id) { }
}

public class Counter<T> : Counter where T : IInspectionObject
{
    public Counter(string name, string id, Func<List<T>, Counter, InspectionResult> inspect) : base(name, id) => Inspect = inspect;

    public Func<List<T>, Counter, InspectionResult> Inspect { get; set; }
}

public abstract class Metadata : AnalyzerInspector
{
    protected Metadata(string name, string id) : base(name, id) { }
}

public class Metadata<T> : Metadata where T : IInspectionObject
{
    public Metadata(string name, string id, Func<T, Metadata, MetadataResult> inspect) : base(name, id) => Inspect = inspect;

    public Func<T, Metadata, MetadataResult> Inspect { get; set; }
}

public class InspectionResult : IResult
{
    public bool HasErrors { get; set; }
    public ICollection<string> Messages { get; set; } = new List<string>();
    public ICollection<InspectionMessage> InspectionMessages { get; set; } = new List<InspectionMessage>();
    public TraceLevel ErrorLevel { get; set; }
    public string RecommendationMessage { get; set; }
    public string DocumentationLink { get; set; }
}

public class MetadataResult
{
    public ICollection<MetadataMessage> MetadataMessages { get; set; } = new List<MetadataMessage>();
}

public class InspectionMessage
{
    public string Message { get; set; }
    public string FilePath { get; set; }
}

public class ActivityMessage : InspectionMessage
{
    public string ActivityId { get; set; }
    public string ActivityDisplayName { get; set; }
    public object SourceMember { get; set; }
}

public class WorkflowMessage : InspectionMessage
{
    public string DisplayName { get; set; }
    public object SourceMember { get; set; }
}

public class ProjectMessage : InspectionMessage
{
    public IDependency Dependency { get; set; }
}

public enum MetadataType
{
    UseApplication
}

public class MetadataMessage : InspectionMessage
{
    public MetadataType MetadataType { get; set; }
}

public class UseApplicationMessage : MetadataMessage
{
    public UseAplicationResource ExecutablePath { get; set; }
    public UseAplicationResource Url { get; set; }
    public UseAplicationResource Arguments { get; set; }
    public string ApplicationType { get; set; }
    public string Version { get; set; }
}

/// <summary>A value of a use-application activity: a literal or an expression. Equal when its fields are.</summary>
public sealed record UseAplicationResource
{
    public string Value { get; set; }
    public bool IsExpression { get; set; }
}
