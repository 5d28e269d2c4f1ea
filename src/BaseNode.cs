/*
 * Base for graph nodes: gives each node a persistent GUID, a validation entry point and helpers
 * that follow port connections to the next BaseNode. Subclasses supply GetNext and
 * IsValidImplementation, and processors call GetNext to move through the graph.
 */
using System;
using System.Linq;
using Core.Utils;
using UnityEngine;
using XNode;

public abstract class BaseNode : Node
{
    protected const string NodeCreationPath = "Nodes/";
    [HideInInspector, SerializeField] 
    private string _id;

    public abstract BaseNode GetNext(int portNumber);

    /// <summary>
    /// An unset or unparsable _id reads as Guid.Empty.
    /// </summary>
    public Guid Id => Guid.TryParse(_id, out var parsedId) ? parsedId : Guid.Empty;
    
    [ContextMenu("Validate")]
    public bool IsValid()
    {
        // The subclass fills the message in both cases, and it is logged as info or error
        // depending on the result.
        var isValid = IsValidImplementation(out var messageInfo);
        if (isValid)
        {
            CustomDebug.Log("The node is configured correctly. Additional information:" + messageInfo);
        }
        else
        {
            CustomDebug.Error("The node is configured not correctly. Additional information:" + messageInfo);
        }
        return isValid;
    }
    
    protected abstract bool IsValidImplementation(out string message);

    protected BaseNodeGraph Graph => (BaseNodeGraph)graph;
    
    protected virtual void OnInit() {}
    /// <summary>
    /// An existing id is kept unless another node in the same graph already carries it, as a copied
    /// node would. An empty or clashing id gets a fresh GUID, and OnInit then runs.
    /// </summary>
    protected override void Init()
    {
        if (!string.IsNullOrEmpty(_id) && !Graph.ContainsNode(Id, this))
        {
            return;
        }
        
        _id = Guid.NewGuid().ToString();
        OnInit();
    }

    protected BaseNode GetNextByName(string portName)
    {
        var outputPort = GetOutputPort(portName);
        var node = outputPort?.Connection?.node as BaseNode;
        
        if (node != null)
        {
            return node;
        }

        // These flags show which step failed: the port lookup or the connection.
        var hasPort = outputPort != null;
        var hasConnection = outputPort?.Connection != null;
        Debug.LogError($"[{GetType().Name}] Not found next node for port:{portName}. Id: {Id}; hasPort:{hasPort}; hasConnection: {hasConnection}");
        return null;
    }
    
    protected bool HasConnection(params string[] portNames)
    {
        if (portNames == null || portNames.Length == 0)
        {
            return false;
        }

        // GetPort finds input and output ports alike. Every named port must exist and lead to a
        // node, so a single bad name makes the result false.
        return portNames.Select(GetPort).All(port =>
            port is { IsConnected: true } && port.Connection?.node != null);
    }
}
