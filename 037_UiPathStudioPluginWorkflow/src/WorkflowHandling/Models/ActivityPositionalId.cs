/*
 * Identifies an activity by its position in the tree, as a dash-separated path of child indexes
 * that starts at the root id 0. Adding an index builds the id of a child, and equality and hashing
 * depend only on the path text.
 */
using System;
using System.Collections.Generic;

namespace UiPath.Studio.Plugin.Workflow.WorkflowHandling.Models
{
    public class ActivityPositionalId
    {
        public static readonly ActivityPositionalId RootId = new ActivityPositionalId("0");

        private const char Separator = '-';

        private readonly string _path;

        public ActivityPositionalId(string path)
        {
            _path = path ?? throw new ArgumentNullException(nameof(path));
        }

        public static ActivityPositionalId operator +(ActivityPositionalId reference, int index)
        {
            // For example, RootId + 2 + 1 yields 0-2-1.
            return new ActivityPositionalId($"{reference}{Separator}{index}");
        }

        public override bool Equals(object obj)
        {
            return obj is ActivityPositionalId id && _path == id._path;
        }

        public override int GetHashCode()
        {
            return 2090457805 + EqualityComparer<string>.Default.GetHashCode(_path);
        }

        public override string ToString()
        {
            return _path;
        }
    }
}
