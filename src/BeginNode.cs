/*
 * Entry node of a graph: it has one output and no input. Validation requires the exit to be
 * connected, and GetNext ignores the port number and always follows the exit.
 */
using UnityEngine;
using XNode;

[Node.CreateNodeMenu(NodeCreationPath + nameof(BeginNode))]
public class BeginNode : BaseNode
{
    [SerializeField, Output]
    private EmptyPort _exit;

    protected override bool IsValidImplementation(out string message)
    {
        var isValid = HasConnection(nameof(_exit));
        message = isValid ? "output exit connected" : "output exit not connected";
        return isValid;
    }

    public override BaseNode GetNext(int portNumber)
    {
        return GetNextByName(nameof(_exit));
    }
}
