/*
 * Terminal node of a graph: it has one input and no output, and validation requires the entry to
 * be connected. BaseNodeGraph.Execute exits the processor of this node type straight after
 * entering it.
 */
using UnityEngine;
using XNode;

[Node.CreateNodeMenu(NodeCreationPath + nameof(EndNode))]
public class EndNode : BaseNode
{
    /// <summary>
    /// Receives the connection from the last node of a chain; no output follows it.
    /// </summary>
    [SerializeField, Input]
    private EmptyPort _entry;

    protected override bool IsValidImplementation(out string message)
    {
        var isValid = HasConnection(nameof(_entry));
        message = isValid ? "input entry connected" : "input entry not connected";
        return isValid;
    }

    public override BaseNode GetNext(int portNumber)
    {
        return GetNextByName(nameof(_entry));
    }
}
