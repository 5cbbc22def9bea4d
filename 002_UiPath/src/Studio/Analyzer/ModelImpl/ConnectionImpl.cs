/*
 * Describes one outgoing flowchart edge: the target node plus the transition key, stored as a type
 * name and an expression text.
 */
using UiPath.Studio.Analyzer.Models;

namespace UiPath.Studio.Analyzer.ModelImpl
{
    internal class ConnectionImpl : IConnection
    {
        public ConnectionImpl(IFlowNodeModel node, object transitionKey = null)
        {
            // With no key, KeyType is the assembly-qualified name of void and KeyExpression is
            // null. Otherwise KeyType comes from the key's runtime type and KeyExpression from its
            // ToString text; for example, a key of true gives "True".
            KeyType = transitionKey?.GetType()?.AssemblyQualifiedName ?? VoidType;
            KeyExpression = transitionKey != null ? transitionKey.ToString() : null;
            Node = node;
        }

        private static readonly string VoidType = typeof(void).AssemblyQualifiedName;
        public string KeyType { get; set; }

        public string KeyExpression { get; set; }

        public IFlowNodeModel Node { get; set; }
    }
}
