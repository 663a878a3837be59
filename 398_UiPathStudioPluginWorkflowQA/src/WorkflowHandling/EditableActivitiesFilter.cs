/*
 * Keeps the set of activity types that are forced to be editable. The set starts with the
 * unresolved and unknown activity types and can grow at run time.
 */
using System;
using System.Activities.Statements;
using System.Collections.Generic;
using UiPath.Studio.Plugin.Workflow.Presentation;
using UiPath.Studio.Plugin.Workflow.Components;

namespace UiPath.Studio.Plugin.Workflow.QA.WorkflowHandling
{
    public class EditableActivitiesFilter : IEditableActivitiesFilter
    {
        private HashSet<Type> _forceEditActivityTypes = new HashSet<Type>();

        public EditableActivitiesFilter()
        {
            _forceEditActivityTypes.Add(typeof(UnresolvedActivity));
            // The open generic definition is added alongside the non-generic type; a closed type
            // matches it through its generic definition.
            _forceEditActivityTypes.Add(typeof(UnresolvedActivity<>));
            _forceEditActivityTypes.Add(typeof(UiPath.Core.UnknownType));
        }

        public IReadOnlyCollection<Type> GetEditableActivities()
        {
            // Returns the live set, not a copy, so types registered later also appear through a
            // collection obtained earlier.
            return _forceEditActivityTypes;
        }
        
        public void RegisterEditableActivity(Type type)
        {
            // A type already in the set is ignored, since HashSet.Add leaves the set unchanged for
            // duplicates.
            _forceEditActivityTypes.Add(type);
        }
    }
}
