/*
 * Tags a processor class with the node type it handles; NodeProcessorFactory uses NodeType as its
 * lookup key.
 */
using System;

[AttributeUsage(AttributeTargets.Class)]
public class NodeProcessorAttribute : Attribute
{
    public Type NodeType { get; }

    public NodeProcessorAttribute(Type nodeType)
    {
        NodeType = nodeType;
    }
}
