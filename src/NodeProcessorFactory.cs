using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Core.Services;
using Core.Utils;

public class NodeProcessorFactory
{
    private readonly Dictionary<Type, Func<BaseNode, INodeProcessor>> _processorCreators = new Dictionary<Type, Func<BaseNode, INodeProcessor>>();

    public NodeProcessorFactory(BaseNodeGraph baseNodeGraph)
    {
        RegisterProcessors(baseNodeGraph);
    }

    /// <summary>
    /// Lookup uses the exact runtime type, so subclasses of a registered node type get no
    /// processor.
    /// </summary>
    public INodeProcessor CreateProcessor(BaseNode node)
    {
        if (_processorCreators.TryGetValue(node.GetType(), out var creator))
        {
            return creator(node);
        }

        CustomDebug.Error($"No processor found for node type {node.GetType().Name}");
        return null;
    }

    /// <summary>
    /// Only the executing assembly is scanned; if two processors name the same node type, the one
    /// registered last is used.
    /// </summary>
    private void RegisterProcessors(BaseNodeGraph baseNodeGraph)
    {
        // Get all types in the current assembly
        var types = Assembly.GetExecutingAssembly().GetTypes();

        // Filter types that have the NodeProcessorAttribute
        var processorTypes = types
            .Where(type => type.GetCustomAttribute<NodeProcessorAttribute>() != null);

        foreach (var processorType in processorTypes)
        {
            var attribute = processorType.GetCustomAttribute<NodeProcessorAttribute>();
            if (attribute != null && typeof(INodeProcessor).IsAssignableFrom(processorType))
            {
                // A processor without a constructor that takes the attribute's node type (or a base
                // of it) and a BaseNodeGraph is skipped.
                var constructor = processorType.GetConstructor(new[] { attribute.NodeType, typeof(BaseNodeGraph) });
                if (constructor != null)
                {
                    // Dynamically register creator method using reflection
                    _processorCreators[attribute.NodeType] = (BaseNode node) =>
                        (INodeProcessor)constructor.Invoke(new object[] { node, baseNodeGraph });
                }
            }
        }
    }
}
