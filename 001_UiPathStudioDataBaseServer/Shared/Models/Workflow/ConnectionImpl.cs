/*
 * A flowchart connection that stores its target node and its transition key as a type name and a
 * string, so the key object itself is never serialized.
 */
using Newtonsoft.Json;
using UiPath.Studio.Analyzer.Models;

namespace UiPath.Studio.DataBaseServer.Shared.Models.Workflow;

/// <summary>A flowchart connection to <see cref="Node"/>, with the branch key that leads there.</summary>
public class ConnectionImpl : IConnection
{
    private static readonly string VoidType = typeof(void).AssemblyQualifiedName;

    [JsonConstructor]
    private ConnectionImpl()
    {
    }

    public ConnectionImpl(IFlowNodeModel node, object transitionKey = null)
    {
        // With no key, KeyType is the assembly-qualified name of void and KeyExpression is null; a
        // key of true gives System.Boolean's name and "True".
        KeyType = transitionKey?.GetType().AssemblyQualifiedName ?? VoidType;
        KeyExpression = transitionKey?.ToString();
        Node = node;
    }

    public string KeyType { get; set; }

    public string KeyExpression { get; set; }

    public IFlowNodeModel Node { get; set; }
}
