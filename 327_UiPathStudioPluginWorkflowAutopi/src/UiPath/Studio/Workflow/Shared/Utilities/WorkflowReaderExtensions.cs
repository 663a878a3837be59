/*
 * Reads a workflow XAML file forward-only with XmlReader and builds a tree of outline items from
 * the elements that carry a WorkflowViewState.IdRef attribute, skipping DTDs, comments and
 * whitespace. ExtractWorkflowOutline asks GetActivityAttributes for each element's attributes,
 * then hangs the new item under the nearest enclosing item still open on a stack. Wrapper elements
 * without that attribute get no item of their own, so the activities inside them attach to the
 * outer activity.
 */
using System.Collections.Generic;
using System.Xml;

using UiPath.Studio.Plugin.Workflow.Autopilot.Contracts.Models;

namespace UiPath.Studio.Workflow.Shared.Utilities;

public static class WorkflowReaderExtensions
{
    /// <summary>
    ///     Builds a tree of the activities found in the workflow file, down to the given depth.
    /// </summary>
    internal static WorkflowOutlineItemDTO? ExtractWorkflowOutline(string file, int maxDepth = 10)
    {
        WorkflowOutlineItemDTO? root = null;
        // Holds the open items with their element depths. The top entry is the parent for the next
        // item, and an entry is popped when the end tag at its own depth is read.
        var openItems = new Stack<(int Depth, WorkflowOutlineItemDTO Item)>();
        var settings = new XmlReaderSettings
        {
            DtdProcessing = DtdProcessing.Ignore,
            IgnoreComments = true,
            IgnoreWhitespace = true
        };

        using (var reader = XmlReader.Create(file, settings))
        {
            while (reader.Read())
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        var (idRef, displayName, annotation) = GetActivityAttributes(reader);
                        // Elements deeper than maxDepth are dropped, and so are their descendants,
                        // which are deeper still. With the default of 10, an activity at depth 11
                        // and everything inside it is left out.
                        if (!string.IsNullOrEmpty(idRef) && reader.Depth <= maxDepth)
                        {
                            var item = new WorkflowOutlineItemDTO
                            {
                                DisplayName = displayName,
                                NodeName = reader.LocalName,
                                Annotation = annotation,
                                Items = null
                            };

                            if (openItems.Count > 0)
                            {
                                var parent = openItems.Peek().Item;
                                parent.Items ??= new List<WorkflowOutlineItemDTO>();
                                parent.Items.Add(item);
                            }
                            else
                            {
                                root = item;
                            }

                            // A self-closing element yields no EndElement, so pushing it would
                            // leave it on the stack, and it would then adopt its later siblings.
                            if (!reader.IsEmptyElement)
                            {
                                openItems.Push((reader.Depth, item));
                            }
                        }
                        break;

                    case XmlNodeType.EndElement:
                        if (openItems.Count > 0 && reader.Depth == openItems.Peek().Depth)
                        {
                            openItems.Pop();
                        }
                        break;
                }
            }
        }

        return root;
    }

    private static (string? IdRef, string? DisplayName, string? Annotation) GetActivityAttributes(XmlReader reader)
    {
        if (!reader.HasAttributes)
        {
            return (null, null, null);
        }

        string? displayName = null;
        string? annotation = null;
        string? idRef = null;

        for (int i = 0; i < reader.AttributeCount; i++)
        {
            reader.MoveToAttribute(i);
            switch (reader.LocalName)
            {
                case "DisplayName":
                    displayName = reader.Value;
                    break;
                case "Annotation.AnnotationText":
                    annotation = reader.Value;
                    break;
                case "WorkflowViewState.IdRef":
                    idRef = reader.Value;
                    break;
            }
        }

        // Moving back to the element is needed so that the caller's Depth, LocalName and
        // IsEmptyElement describe the element itself rather than its last attribute.
        reader.MoveToElement();
        return (idRef, displayName, annotation);
    }
}
