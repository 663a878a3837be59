/*
 * Applies edits to an immutable list of document groups and their category names, returning a new
 * array each time and leaving the input as it was. Each public method validates its arguments with
 * Check. Those that touch one group pass a callback to EditGroup, which copies the array into a
 * builder, finds the group whose name matches under the shared comparer and lets the callback
 * replace or remove it. Names are matched and sorted by that same comparer, so groups stay in name
 * order, categories within a group stay ordered, and duplicate names are refused.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using UiPath.TorvaVio.Data.Taxonomy;
using UiPath.TorvaVio.Utils;
using UiPath.TorvaVio.Utils.Comparison;

namespace UiPath.TorvaVio.TaxonomyManager.Storage.Local
{
    internal static class DocumentGroupUpdater
    {
        /// <summary>
        /// Shared comparer for every group and category name match, duplicate check and sort below,
        /// so lookup and ordering always agree.
        /// </summary>
        private static readonly OrdinalIgnoreCaseAndTrimSpacesComparer s_stringComparer =
            OrdinalIgnoreCaseAndTrimSpacesComparer.Instance;
        /// <summary>
        /// Orders groups by Name alone using the shared comparer; AddGroup and EditGroupName sort
        /// with it to keep the array in name order.
        /// </summary>
        private static readonly IComparer<DocumentGroup> s_groupNameComparer =
            Comparer<DocumentGroup>.Create((x, y) => s_stringComparer.Compare(x.Name, y.Name));

        public static ImmutableArray<DocumentGroup> AddGroup(
            ImmutableArray<DocumentGroup> groups,
            string newGroupName)
        {
            Check.NotEmpty(newGroupName, nameof(newGroupName));
            Check.Condition(
                groups.All(g => !s_stringComparer.Equals(g.Name, newGroupName)),
                "Cannot have 2 groups with the same name");

            var newGroups = groups.ToBuilder();
            newGroups.Add(new DocumentGroup(newGroupName, ImmutableArray<string>.Empty));
            // Re-sorting places the new group by name, e.g. adding "Invoices" to ["Bank", "Tax"]
            // yields ["Bank", "Invoices", "Tax"].
            newGroups.Sort(s_groupNameComparer);
            return newGroups.ToImmutable();
        }

        public static ImmutableArray<DocumentGroup> EditGroupName(
            ImmutableArray<DocumentGroup> groups,
            string oldGroupName,
            string newGroupName)
        {
            // Runs before any validation, so a rename the comparer treats as no change returns the
            // input as is, even if oldGroupName is absent or newGroupName is empty.
            if (s_stringComparer.Equals(oldGroupName, newGroupName))
            {
                return groups;
            }

            Check.NotEmpty(newGroupName, nameof(newGroupName));
            Check.Condition(
                groups.All(g => !s_stringComparer.Equals(g.Name, newGroupName)),
                "Cannot have 2 groups with the same name");

            // EditGroup throws InvalidOperationException when no group matches oldGroupName; the
            // found group keeps its categories under the new name.
            var newGroups = EditGroup(groups, oldGroupName, (g, i) =>
                g[i] = new DocumentGroup(newGroupName, g[i].Categories));
            // The renamed group may now belong elsewhere in name order, so the whole builder is
            // sorted again.
            newGroups.Sort(s_groupNameComparer);
            return newGroups.ToImmutable();
        }

        public static ImmutableArray<DocumentGroup> DeleteGroup(
            ImmutableArray<DocumentGroup> groups,
            string groupName)
        {
            Check.NotEmpty(groupName, nameof(groupName));

            // Removing one entry leaves the remaining groups in order, so no sort is needed.
            var newGroups = EditGroup(groups, groupName, (g, i) => g.RemoveAt(i));
            return newGroups.ToImmutable();
        }

        public static ImmutableArray<DocumentGroup> AddCategory(
            ImmutableArray<DocumentGroup> groups,
            string groupName,
            string categoryName)
        {
            Check.NotEmpty(groupName, nameof(groupName));
            Check.NotEmpty(categoryName, nameof(categoryName));

            var newGroups = EditGroup(groups, groupName, (g, i) =>
            {
                // Runs inside the callback, so the duplicate check covers only the target group's
                // categories; the same category name may exist in other groups.
                Check.Condition(
                    !g[i].Categories.Contains(categoryName, s_stringComparer),
                    $"Group {g[i].Name} already contains a category named {categoryName}");

                var newCategories = g[i].Categories.ToBuilder();
                newCategories.Add(categoryName);
                newCategories.Sort(s_stringComparer);
                g[i] = new DocumentGroup(g[i].Name, newCategories.ToImmutable());
            });
            return newGroups.ToImmutable();
        }

        public static ImmutableArray<DocumentGroup> EditCategory(
            ImmutableArray<DocumentGroup> groups,
            string groupName,
            string oldCategory,
            string newCategory)
        {
            // As in EditGroupName, an unchanged name returns early, before the arguments are
            // checked or the group is looked up.
            if (s_stringComparer.Equals(oldCategory, newCategory))
            {
                return groups;
            }

            Check.NotEmpty(groupName, nameof(groupName));
            Check.NotEmpty(oldCategory, nameof(oldCategory));
            Check.NotEmpty(newCategory, nameof(newCategory));

            var newGroups = EditGroup(groups, groupName, (g, i) =>
            {
                // Checked before the old category is removed, so renaming to a name the group
                // already holds throws and no new array is produced.
                Check.Condition(
                    !g[i].Categories.Contains(newCategory, s_stringComparer),
                    $"Group {g[i].Name} already contains a category named {newCategory}");

                var newCategories = g[i].Categories.ToBuilder();
                // Lookup uses the trimming comparer, and a missing oldCategory fails before
                // newCategory is added.
                int oldCategoryIndex = newCategories.IndexOf(
                    oldCategory, 0, newCategories.Count, s_stringComparer);

                Check.Condition(
                    oldCategoryIndex > -1,
                    $"Group {g[i].Name} does not contain a category named {oldCategory}");

                newCategories.RemoveAt(oldCategoryIndex);
                newCategories.Add(newCategory);
                // The renamed category is appended and then sorted into place, e.g. renaming
                // "Alpha" to "Zeta" in ["Alpha", "Beta"] gives ["Beta", "Zeta"].
                newCategories.Sort(s_stringComparer);
                g[i] = new DocumentGroup(g[i].Name, newCategories.ToImmutable());
            });
            return newGroups.ToImmutable();
        }

        public static ImmutableArray<DocumentGroup> DeleteCategory(
            ImmutableArray<DocumentGroup> groups,
            string groupName,
            string categoryName)
        {
            Check.NotEmpty(groupName, nameof(groupName));
            // categoryName only has to be non-null here; a value the comparer matches to no
            // category fails the check below.
            Check.NotNull(categoryName, nameof(categoryName));

            var newGroups = EditGroup(groups, groupName, (g, i) =>
            {
                var newCategories = g[i].Categories.ToBuilder();
                // Lookup uses the trimming comparer, as does the removal in EditCategory.
                int categoryIndex = newCategories.IndexOf(
                    categoryName, 0, newCategories.Count, s_stringComparer);

                Check.Condition(
                    categoryIndex > -1,
                    $"Group {g[i].Name} does not contain a category named {categoryName}");

                newCategories.RemoveAt(categoryIndex);
                newCategories.Sort(s_stringComparer);
                g[i] = new DocumentGroup(g[i].Name, newCategories.ToImmutable());
            });
            return newGroups.ToImmutable();
        }

        /// <summary>
        /// Copies groups into a builder, runs editBuilderAtIndex on the matching group and returns
        /// the builder so the caller can sort it or call ToImmutable.
        /// </summary>
        private static ImmutableArray<DocumentGroup>.Builder EditGroup(
            ImmutableArray<DocumentGroup> groups,
            string groupName,
            Action<ImmutableArray<DocumentGroup>.Builder, int> editBuilderAtIndex)
        {
            var newGroups = groups.ToBuilder();

            for (int i = 0; i < newGroups.Count; i++)
            {
                // Only the first match is edited; the duplicate checks in AddGroup and
                // EditGroupName keep group names unique under this comparer.
                if (s_stringComparer.Equals(newGroups[i].Name, groupName))
                {
                    editBuilderAtIndex.Invoke(newGroups, i);
                    return newGroups;
                }
            }

            // Reached for an empty array or when no name matches, so every caller fails with
            // InvalidOperationException for an unknown group.
            throw new InvalidOperationException($"No group found with name {groupName}");
        }
    }
}
