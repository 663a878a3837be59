/*
 * Pairs page nodes with the top layers they belong to. One find-all query asks the driver for
 * every web control whose top-layer attribute starts with the session id. A single batched read
 * then fetches that attribute for all found nodes, and each node is matched to the layer whose Id
 * equals the value. Nodes with no attribute value, or with no matching layer, are dropped. When no
 * layers are given or nothing is found, the result is an empty array.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using UiPath.Semantic.Activities.Enums;
using UiPath.Semantic.Activities.Exceptions;
using UiPath.Semantic.Activities.Extensions;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.Semantic.Activities.Services.Js;
using UiPath.UIAutomationNext.Contracts;
using UiPath.UIAutomationNext.Enums;
using UiPath.UIAutomationNext.Extensions;
using UiPath.UIAutomationNext.Logger;
using UiPath.UIAutomationNext.Models;
using Rectangle = System.Drawing.Rectangle;
using UiNodeAttribute = UiPath.UIAutomationNext.Models.UiNodeAttribute;

namespace UiPath.Semantic.Activities.Services;

internal partial class DOMExtractorService : IDOMExtractorService
{
    private async Task<(IUiNodeX Node, TopLayerResult Layer)[]> GetTopLayerNodesAsync(string sessionId, IUiNodeX rootNode,
        TopLayerResult[] layers)
    {
        if (layers.IsNullOrEmpty())
        {
            return [];
        }
        
        // The trailing wildcard makes this a prefix match on the session id, and FindAll asks for
        // every match instead of the first.
        var selector = new PartialSelectorData { Selector = $"<webctrl {UiNodeAttribute.TopLayer}='{sessionId}*' />", FindAll = true };
        
        var response = await _driverAsyncService.MultiFindAsync(rootNode, [ selector ]);
        // Only one selector was sent, so only the first response entry is read; a missing value or
        // missing matches yields null, which the next check treats as empty.
        var nodes = response.FirstOrDefault().Value?.Matches?.Select(f => f.NodeX).ToArray();
        if (nodes.IsNullOrEmpty())
        {
            return [];
        }
        
        _logger.Info?.Write($"{nameof(GetTopLayerNodesAsync)}:: Found {nodes.Length} nodes for top layers.");
        // One call for all nodes returns a node-to-value map instead of one round trip per node.
        var layerIds = await _driverService.GetAttributeAsync<string>(nodes, UiNodeAttribute.TopLayer);
        
        var results = new List<(IUiNodeX Node, TopLayerResult Layer)>();
        foreach (var node in nodes)
        {
            if (!layerIds.TryGetValue(node, out var id)){ continue; }
            // When several layers share an Id, the first one in the array is used.
            var layer = layers.FirstOrDefault(l => l.Id == id);
            if (layer is not null)
            {
                results.Add((node, layer));
            }
        }
        
        _logger.Info?.Write($"{nameof(GetTopLayerNodesAsync)}:: Found {nodes.Length} top layer results.");
        return results.ToArray();
    }
}
