/*
 * Holds schema metadata for one mapped entity: its CLR type, its conceptual and storage entity
 * types, the table node it maps to, and its key details. The association and property lists are
 * get-only and start empty, so callers fill them in place rather than replace them.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity.Core.Metadata.Edm;

namespace UiPath.Orchestrator.DataAccess.EntityFramework.EntityFramework.DbSchema
{
    public class EntityNode
    {
        public string Name { get; set; }
        public Type ClrType { get; set; }
        public EntityType EntityType { get; set; }
        public EntityType StorageEntity { get; set; }
        public TableNode TableNode { get; set; }
        public string Key { get; set; }
        public bool IsStoreGeneratedKey { get; set; }
        /// <summary>
        /// Both flags start false and are set only when a caller detects the case.
        /// </summary>
        public bool SelfReferencing { get; set; } = false;
        public bool HasEntityId { get; set; } = false;
        public List<AssociationNode> Associations { get; } = new List<AssociationNode>();
        public List<EdmProperty> ComputedProperties { get; } = new List<EdmProperty>();
        public List<EdmProperty> Properties { get; } = new List<EdmProperty>();
    }
}
