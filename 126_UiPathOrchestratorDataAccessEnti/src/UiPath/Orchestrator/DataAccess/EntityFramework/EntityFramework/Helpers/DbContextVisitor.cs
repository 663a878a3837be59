/*
 * Builds a table-level schema description from an Entity Framework metadata workspace. It reads
 * storage entity sets into table nodes and object and storage entity types into entity nodes, then
 * links each entity to its table. Associations come from mappings, conceptual constraints,
 * name-based rules and configured open references. The graph is then turned into TableInfo records
 * with columns, SQL types and deduplicated associations. All of this runs once, on the first read
 * of State, which calls the abstract GetWorkspace. The virtual collections are read during that
 * run, so their contents must be in place before State is first accessed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Data.Entity.Core.Mapping;
using System.Data.Entity.Core.Metadata.Edm;
using System.Linq;
using System.Reflection;
using Castle.Core.Logging;
using UiPath.Orchestrator.Core.Helpers;
using UiPath.Orchestrator.Core.Model.Management;
using UiPath.Orchestrator.DataAccess.EntityFramework.EntityFramework.DbSchema;
using UiPath.Orchestrator.DataAccess.EntityFramework.Util;

namespace UiPath.Orchestrator.DataAccess.EntityFramework.EntityFramework.Helpers
{
	public abstract class DbContextVisitor
	{
		/// <summary>
		/// Lookup used only for primitive types in the "System" namespace. Any name not listed,
		/// such as "String", makes TryConvertSystemType return false, and the column type then has
		/// to come from attributes on the CLR property.
		/// </summary>
		private static readonly IReadOnlyDictionary<string, string> SystemToSqlTypeMapping = new Dictionary<string, string>
		{
			{
				"Int32",
				"int"
			},
			{
				"Int64",
				"bigint"
			},
			{
				"DateTime",
				"datetime"
			},
			{
				"Boolean",
				"bit"
			},
			{
				"Guid",
				"uniqueidentifier"
			}
		};

		/// <summary>
		/// Deferring the build keeps the constructor free of metadata work and lets subclass
		/// overrides be in effect when the pipeline first runs. Lazy's default mode runs the
		/// factory at most once even with concurrent readers.
		/// </summary>
		private readonly Lazy<DbContextVisitorState> _states;

		public DbContextVisitorState State => _states.Value;

		protected ILogger Logger { get; }

		/// <summary>
		/// Each entry pairs an (entity name, property name) with the names of the entities that
		/// property references. For example, (("Job", "ParentId"), ["Job", "Robot"]) yields two
		/// associations on Job.ParentId, one of them self-referencing.
		/// </summary>
		protected virtual List<Tuple<Tuple<string, string>, List<string>>> OpenReferences { get; }

		/// <summary>
		/// Maps a property name to the name of the entity it implicitly references. The key
		/// "UserId" is special: CreateSpecialAssociations applies it to every property whose name
		/// ends in "UserId".
		/// </summary>
		protected virtual Dictionary<string, string> ImplicitFKs { get; }

		/// <summary>
		/// Maps a property name to an entity node outside the workspace's entities. ConvertToTables
		/// also emits a TableInfo for each of these nodes' TableNode, so a reference to one can be
		/// resolved.
		/// </summary>
		protected virtual Dictionary<string, EntityNode> ExternalLogicalFKs { get; }

		public DbContextVisitor(ILogger logger)
		{
			Logger = logger;
			_states = new Lazy<DbContextVisitorState>(() => InitializeState());
			OpenReferences = new List<Tuple<Tuple<string, string>, List<string>>>();
			ImplicitFKs = new Dictionary<string, string>();
			ExternalLogicalFKs = new Dictionary<string, EntityNode>();
		}

		/// <summary>
		/// The dependent property holds the referenced entity's key. FromProperty is therefore the
		/// reference's Key (null if VisitEntities found none), and ToProperty is the dependent
		/// column.
		/// </summary>
		protected static void DeclareDependent(EntityNode entity, string property, EntityNode reference)
		{
			entity.Associations.Add(new AssociationNode
			{
				Reference = reference,
				FromProperty = reference.Key,
				ToProperty = property
			});
			if (entity.Equals(reference))
			{
				entity.SelfReferencing = true;
			}
		}

		/// <summary>
		/// Only the first matching branch applies, and the "UserId" suffix rule beats an exact-name
		/// match. For example, with ImplicitFKs["UserId"] = "User", a property "CreatorUserId"
		/// links to entities["User"]. The entities indexer throws KeyNotFoundException if an
		/// implicit target name is not a known entity.
		/// </summary>
		protected virtual void CreateSpecialAssociations(Dictionary<string, EntityNode> entities)
		{
			foreach (EntityNode value in entities.Values)
			{
				foreach (EdmProperty property in value.Properties.ToList())
				{
					if (property.Name.EndsWith("UserId", StringComparison.InvariantCulture) && ImplicitFKs.ContainsKey("UserId"))
					{
						DeclareDependent(value, property.Name, entities[ImplicitFKs["UserId"]]);
					}
					else if (property.Name.EndsWith("UserId", StringComparison.InvariantCulture) && ExternalLogicalFKs.ContainsKey("UserId"))
					{
						DeclareDependent(value, property.Name, ExternalLogicalFKs["UserId"]);
					}
					else if (ImplicitFKs.ContainsKey(property.Name))
					{
						DeclareDependent(value, property.Name, entities[ImplicitFKs[property.Name]]);
					}
					else if (ExternalLogicalFKs.ContainsKey(property.Name))
					{
						DeclareDependent(value, property.Name, ExternalLogicalFKs[property.Name]);
					}
				}
			}
		}

		/// <summary>
		/// Builds the graph, converts its tables, and packages the raw dictionaries together with
		/// the converted tables.
		/// </summary>
		protected DbContextVisitorState InitializeState()
		{
			MetadataWorkspace workspace = GetWorkspace();
			var (tables, entities) = Visit(workspace);
			IEnumerable<TableInfo> tableInfos = ConvertToTables(tables);
			return new DbContextVisitorState(tables, entities, tableInfos);
		}

		protected abstract MetadataWorkspace GetWorkspace();

		/// <summary>
		/// Compares against the referenced table name, not the entity, so two entities sharing a
		/// table that declare the same columns produce a single association.
		/// </summary>
		internal static bool IsSameAssociation(AssociationInfo info, AssociationNode node)
		{
			return info.Reference.Name == node.Reference.TableNode.Table && info.PkColumn == node.FromProperty && info.FkColumn == node.ToProperty;
		}

		/// <summary>
		/// Merges the associations of every entity mapped to a table into that table's TableInfo,
		/// skipping ones IsSameAssociation already finds. First throws InvalidOperationException if
		/// a referenced table has no TableInfo in tableInfos. The result follows the order of
		/// tableNodes.
		/// </summary>
		private static List<TableInfo> CopyEntityAssociations(List<TableInfo> tableInfos, IEnumerable<TableNode> tableNodes)
		{
			List<TableInfo> list = new List<TableInfo>(tableNodes.Count());
			foreach (TableNode table in tableNodes)
			{
				TableInfo tableInfo = tableInfos.First((TableInfo t) => t.Name == table.Table);
				foreach (EntityNode entityNode in table.EntityNodes)
				{
					foreach (AssociationNode assoc in entityNode.Associations)
					{
						if (!tableInfo.Associations.Exists((AssociationInfo a) => IsSameAssociation(a, assoc)))
						{
							tableInfo.Associations.Add(new AssociationInfo
							{
								Reference = tableInfos.First((TableInfo t) => t.Name == assoc.Reference.TableNode.Table),
								PkColumn = assoc.FromProperty,
								FkColumn = assoc.ToProperty
							});
						}
					}
				}
				list.Add(tableInfo);
			}
			return list;
		}

		/// <summary>
		/// Strips a trailing "(max)", turning "nvarchar(max)" into "nvarchar". The unbounded length
		/// is carried separately as MaxLength -1 by ConvertEdmPropertyType.
		/// </summary>
		private static string ConvertSqlServerType(PrimitiveType type)
		{
			if (type.Name.EndsWith("(max)", StringComparison.OrdinalIgnoreCase))
			{
				return type.Name.Substring(0, type.Name.Length - "(max)".Length);
			}
			return type.Name;
		}

		private static bool TryConvertSystemType(PrimitiveType type, out string sqlType)
		{
			if (SystemToSqlTypeMapping.ContainsKey(type.Name))
			{
				sqlType = SystemToSqlTypeMapping[type.Name];
				return true;
			}
			sqlType = null;
			return false;
		}

		/// <summary>
		/// Succeeds only for string properties carrying StringLength or MaxLength, with
		/// StringLength checked first. For example, [StringLength(256)] gives nvarchar with
		/// MaxLength 256. Any other property leaves columnType null.
		/// </summary>
		private static bool TryGetColumnTypeFromEntityProperty(EntityNode entity, EdmProperty edmProperty, out ColumnType columnType)
		{
			columnType = null;
			PropertyInfo propertyInfo = entity.ClrType.GetEntityProperties().FirstOrDefault((PropertyInfo p) => p.Name == edmProperty.Name);
			if (propertyInfo == null)
			{
				return false;
			}
			if (propertyInfo.PropertyType == typeof(string) && (ReflectionHelpers.TryGetAttributeValue<StringLengthAttribute, int>(propertyInfo, (StringLengthAttribute attr) => attr.MaximumLength, out var value) || ReflectionHelpers.TryGetAttributeValue<MaxLengthAttribute, int>(propertyInfo, (MaxLengthAttribute attr) => attr.Length, out value)))
			{
				columnType = new ColumnType
				{
					ClrType = propertyInfo.PropertyType,
					SqlType = "nvarchar",
					MaxLength = value
				};
				return true;
			}
			return false;
		}

		/// <summary>
		/// Keyed by the storage element type name, which is the same key AssociateTablesToEntities
		/// uses for lookups. A name repeated across containers keeps the last entity set seen.
		/// </summary>
		private static Dictionary<string, TableNode> VisitTables(MetadataWorkspace workspace)
		{
			Dictionary<string, TableNode> dictionary = new Dictionary<string, TableNode>();
			foreach (EntityContainer item in workspace.GetItems<EntityContainer>(DataSpace.SSpace))
			{
				foreach (EntitySet entitySet in item.EntitySets)
				{
					dictionary[entitySet.ElementType.Name] = new TableNode
					{
						Name = entitySet.Name,
						Table = entitySet.Table,
						Schema = entitySet.Schema
					};
				}
			}
			return dictionary;
		}

		/// <summary>
		/// First pass builds nodes from object-space types with their CLR types. The second pass
		/// attaches storage types by name, or adds storage-only nodes that have no ClrType or
		/// EntityType.
		/// </summary>
		private static Dictionary<string, EntityNode> VisitEntities(MetadataWorkspace workspace)
		{
			Dictionary<string, EntityNode> dictionary = new Dictionary<string, EntityNode>();
			ObjectItemCollection objects = workspace.GetItemCollection(DataSpace.OSpace) as ObjectItemCollection;
			foreach (EntityType item in workspace.GetItems<EntityType>(DataSpace.OSpace))
			{
				Type clrType = objects.GetClrType(item);
				dictionary[item.Name] = new EntityNode
				{
					Name = item.Name,
					ClrType = clrType,
					EntityType = item
				};
			}
			foreach (EntityType item2 in workspace.GetItems<EntityType>(DataSpace.SSpace))
			{
				if (dictionary.TryGetValue(item2.Name, out var value))
				{
					value.StorageEntity = item2;
					continue;
				}
				dictionary[item2.Name] = new EntityNode
				{
					StorageEntity = item2,
					Name = item2.Name
				};
			}
			foreach (EntityNode value2 in dictionary.Values)
			{
				// Storage properties are preferred when present, so column names come from the
				// store side. Computed columns go only to ComputedProperties, so the
				// Properties.Exists checks elsewhere never treat them as association endpoints.
				foreach (EdmProperty item3 in value2.StorageEntity?.Properties ?? value2.EntityType.Properties)
				{
					if (item3.IsStoreGeneratedIdentity)
					{
						// If several identity columns exist, the last one becomes the key.
						value2.Key = item3.Name;
						value2.IsStoreGeneratedKey = true;
						value2.Properties.Add(item3);
					}
					else if (item3.IsStoreGeneratedComputed)
					{
						value2.ComputedProperties.Add(item3);
					}
					else
					{
						value2.Properties.Add(item3);
					}
				}
				// Fallback key when no identity column was found; it stays null if there is no
				// "Id" property either.
				if (value2.Key == null && value2.Properties.Any((EdmProperty p) => p.Name == "Id"))
				{
					value2.Key = "Id";
				}
			}
			return dictionary;
		}

		/// <summary>
		/// Unknown entity names in OpenReferences throw KeyNotFoundException from the indexer.
		/// </summary>
		private void CreateOpenReferenceAssociations(Dictionary<string, EntityNode> entities)
		{
			foreach (var (tuple, collection) in OpenReferences)
			{
				var (text, text2) = tuple;
				foreach (string item in collection)
				{
					DeclareDependent(entities[text], text2, entities[item]);
				}
			}
		}

		/// <summary>
		/// Workspace tables come first, then external ones. With 10 tables and 1 external entry,
		/// the list holds 11 items. CopyEntityAssociations returns the first 10 with associations
		/// merged, and Skip(10) then appends the external table unchanged.
		/// </summary>
		private IEnumerable<TableInfo> ConvertToTables(Dictionary<string, TableNode> tables)
		{
			List<TableInfo> list = new List<TableInfo>(tables.Count);
			foreach (KeyValuePair<string, TableNode> table in tables)
			{
				list.Add(ConvertToTable(table.Value));
			}
			foreach (KeyValuePair<string, EntityNode> externalLogicalFK in ExternalLogicalFKs)
			{
				list.Add(ConvertToTable(externalLogicalFK.Value.TableNode));
			}
			List<TableInfo> result = CopyEntityAssociations(list, tables.Values);
			result.AddRange(list.Skip(tables.Count));
			return result;
		}

		/// <summary>
		/// The HasEntityId and SelfReferencing flags are set if any entity mapped to the table has
		/// them; they are never cleared.
		/// </summary>
		private TableInfo ConvertToTable(TableNode from)
		{
			TableInfo tableInfo = new TableInfo
			{
				Name = from.Table,
				Schema = from.Schema
			};
			foreach (EntityNode entityNode in from.EntityNodes)
			{
				if (entityNode.HasEntityId)
				{
					tableInfo.HasEntityId = true;
				}
				if (entityNode.SelfReferencing)
				{
					tableInfo.SelfReferencing = true;
				}
				CopyEntityProperties(tableInfo, entityNode);
			}
			return tableInfo;
		}

		/// <summary>
		/// Columns are deduplicated by name across the entities sharing a table. The first entity
		/// seen fixes a column's type and IsKey, and later ones can only turn IsAutoGenerated on.
		/// Plain properties are added before computed ones.
		/// </summary>
		private void CopyEntityProperties(TableInfo table, EntityNode node)
		{
			void AddProperties(List<EdmProperty> properties)
			{
				foreach (EdmProperty prop in properties)
				{
					if (!table.Columns.Exists((ColumnInfo c) => c.Name == prop.Name))
					{
						ColumnInfo item = new ColumnInfo
						{
							Name = prop.Name,
							IsKey = (prop.Name == node.Key),
							IsAutoGenerated = (prop.IsStoreGeneratedComputed || prop.IsStoreGeneratedIdentity),
							Type = ConvertEdmPropertyType(node, prop)
						};
						table.Columns.Add(item);
					}
					else
					{
						table.Columns.First((ColumnInfo c) => c.Name == prop.Name).IsAutoGenerated |= (prop.IsStoreGeneratedComputed || prop.IsStoreGeneratedIdentity);
					}
				}
			}
			AddProperties(node.Properties);
			AddProperties(node.ComputedProperties);
		}

		/// <summary>
		/// Enum-like properties are resolved through their underlying primitive type. The namespace
		/// mapping is tried first, then length attributes, and otherwise the method throws.
		/// MaxLength is -1 when the model marks it as max.
		/// </summary>
		private ColumnType ConvertEdmPropertyType(EntityNode entity, EdmProperty prop)
		{
			if (!prop.IsPrimitiveType && !prop.IsUnderlyingPrimitiveType)
			{
				Logger.Error("Edm property " + prop.Name + " type is not handled");
				throw new NotImplementedException("Edm property " + prop.Name + " type is not handled");
			}
			PrimitiveType type = (prop.IsPrimitiveType ? prop.PrimitiveType : prop.UnderlyingPrimitiveType);
			string sqlType;
			if (TryConvertPrimitiveType(type, out sqlType))
			{
				return new ColumnType
				{
					ClrType = type.ClrEquivalentType,
					SqlType = sqlType,
					MaxLength = (prop.IsMaxLengthConstant ? new int?(-1) : prop.MaxLength)
				};
			}
			if (TryGetColumnTypeFromEntityProperty(entity, prop, out var columnType))
			{
				return columnType;
			}
			Logger.Error("Edm property " + prop.Name + " could not be converted");
			throw new NotImplementedException("Edm property " + prop.Name + " could not be converted");
		}

		/// <summary>
		/// Order matters. Tables and entities must exist before linking, and TableNode links are
		/// needed later by ConvertToTables and CopyEntityAssociations. The name-based and
		/// open-reference associations are added after the metadata-derived ones.
		/// </summary>
		private (Dictionary<string, TableNode> tables, Dictionary<string, EntityNode> entities) Visit(MetadataWorkspace workspace)
		{
			Dictionary<string, TableNode> dictionary = VisitTables(workspace);
			Dictionary<string, EntityNode> dictionary2 = VisitEntities(workspace);
			AssociateTablesToEntities(workspace, dictionary, dictionary2);
			VisitAssociations(workspace, dictionary2);
			CreateSpecialAssociations(dictionary2);
			CreateOpenReferenceAssociations(dictionary2);
			return (tables: dictionary, entities: dictionary2);
		}

		/// <summary>
		/// Links entity nodes to table nodes from the CS mapping and adds associations for columns
		/// held in an association set's store entity set. Missing lookups only log a warning and
		/// skip, so an entity can end up without a TableNode.
		/// </summary>
		private void AssociateTablesToEntities(MetadataWorkspace workspace, Dictionary<string, TableNode> tables, Dictionary<string, EntityNode> entities)
		{
			foreach (EntityContainerMapping item in workspace.GetItems<EntityContainerMapping>(DataSpace.CSSpace))
			{
				foreach (EntitySetMapping entitySetMapping in item.EntitySetMappings)
				{
					if (!tables.TryGetValue(entitySetMapping.EntitySet.ElementType.Name, out var value))
					{
						Logger.Warn("Table " + entitySetMapping.EntitySet.ElementType.Name + " was not found");
						continue;
					}
					foreach (EntityTypeMapping entityTypeMapping in entitySetMapping.EntityTypeMappings)
					{
						// Non-hierarchy mappings name one entity type. Hierarchy mappings list
						// every type in IsOfEntityTypes, and each of them is linked to the same
						// table.
						if (!entityTypeMapping.IsHierarchyMapping)
						{
							if (!(entityTypeMapping.EntityType != null))
							{
								continue;
							}
							if (!entities.TryGetValue(entityTypeMapping.EntityType.Name, out var value2))
							{
								Logger.Warn("Entity " + ((EntitySetBase)entitySetMapping.EntitySet).Name + ": " + entityTypeMapping.EntityType.Name + " was not found");
								continue;
							}
							value.EntityNodes.Add(value2);
							value2.TableNode = value;
							continue;
						}
						foreach (EntityTypeBase isOfEntityType in entityTypeMapping.IsOfEntityTypes)
						{
							if (!entities.TryGetValue(isOfEntityType.Name, out var value3))
							{
								Logger.Warn("Entity " + ((EntitySetBase)entitySetMapping.EntitySet).Name + ": " + entityTypeMapping.EntityType.Name + " was not found");
								continue;
							}
							value.EntityNodes.Add(value3);
							value3.TableNode = value;
						}
					}
				}
				foreach (AssociationSetMapping associationSetMapping in item.AssociationSetMappings)
				{
					// The store entity set's element type serves as both the entity and the table
					// key, and it becomes the dependent side of each association added below.
					if (!entities.TryGetValue(associationSetMapping.StoreEntitySet.ElementType.Name, out var value4))
					{
						Logger.Warn("Entity " + associationSetMapping.StoreEntitySet.ElementType.Name + " was not found");
						continue;
					}
					if (!tables.TryGetValue(associationSetMapping.StoreEntitySet.ElementType.Name, out var value5))
					{
						Logger.Warn("Table " + associationSetMapping.StoreEntitySet.ElementType.Name + " was not found");
						continue;
					}
					value5.EntityNodes.Add(value4);
					value4.TableNode = value5;
					// Union removes duplicate property mappings before each one is checked against
					// both entities' Properties.
					foreach (ScalarPropertyMapping item2 in associationSetMapping.SourceEndMapping.PropertyMappings.Union(associationSetMapping.TargetEndMapping.PropertyMappings))
					{
						if (!entities.TryGetValue(item2.Property.DeclaringType.Name, out var value6))
						{
							Logger.Warn("Entity " + item2.Property.DeclaringType.Name + " was not found");
							continue;
						}
						if (!value6.Properties.Exists((EdmProperty p) => p.Name == item2.Property.Name))
						{
							Logger.Warn("From entity " + value6.Name + " does not have a property called " + item2.Property.Name);
						}
						else if (!value4.Properties.Exists((EdmProperty p) => p.Name == item2.Column.Name))
						{
							Logger.Warn("To entity " + value4.Name + " does not have a property called " + item2.Column.Name);
						}
						else if (value4 == value6 && item2.Property.Name == item2.Column.Name)
						{
							Logger.Warn("To entity " + value4.Name + " and from entity are the same " + value6.Name);
						}
						else
						{
							value4.Associations.Add(new AssociationNode
							{
								FromProperty = item2.Property.Name,
								ToProperty = item2.Column.Name,
								Reference = value6
							});
						}
					}
				}
			}
		}

		/// <summary>
		/// Only associations with a referential constraint are used, and each is added to the
		/// dependent (ToRole) entity pointing at the principal. Single throws if a constraint spans
		/// more than one property.
		/// </summary>
		private void VisitAssociations(MetadataWorkspace workspace, Dictionary<string, EntityNode> entities)
		{
			foreach (AssociationType item in workspace.GetItems<AssociationType>(DataSpace.CSpace))
			{
				if (item.Constraint == null)
				{
					continue;
				}
				RelationshipEndMember fromRole = item.Constraint.FromRole;
				RelationshipEndMember toRole = item.Constraint.ToRole;
				RefType refType = fromRole.TypeUsage.EdmType as RefType;
				RefType refType2 = toRole.TypeUsage.EdmType as RefType;
				if (!entities.TryGetValue(refType.ElementType.Name, out var value))
				{
					Logger.Warn("Entity was not found: " + item.Name + ": " + fromRole.Name + ": " + refType.ElementType.Name);
					continue;
				}
				if (!entities.TryGetValue(refType2.ElementType.Name, out var value2))
				{
					Logger.Warn("Entity was not found: " + item.Name + ": " + toRole.Name + ": " + refType2.ElementType.Name);
					continue;
				}
				string fromProperty = item.Constraint.FromProperties.Select((EdmProperty p) => p.Name).Single();
				string toProperty = item.Constraint.ToProperties.Select((EdmProperty p) => p.Name).Single();
				if (!value.Properties.Exists((EdmProperty p) => p.Name == fromProperty))
				{
					Logger.Warn("From entity " + value.Name + " does not have a property called " + fromProperty);
				}
				else if (!value2.Properties.Exists((EdmProperty p) => p.Name == toProperty))
				{
					Logger.Warn("To entity " + value2.Name + " does not have a property called " + toProperty);
				}
				else
				{
					value2.Associations.Add(new AssociationNode
					{
						Reference = value,
						FromProperty = fromProperty,
						ToProperty = toProperty
					});
					if (value2.Equals(value))
					{
						value2.SelfReferencing = true;
					}
				}
			}
		}

		/// <summary>
		/// The "SqlServer" namespace always succeeds and "System" depends on the lookup table. Any
		/// other namespace throws here, before ConvertEdmPropertyType can reach the attribute
		/// fallback.
		/// </summary>
		private bool TryConvertPrimitiveType(PrimitiveType type, out string sqlType)
		{
			if (((EdmType)type).NamespaceName == "SqlServer")
			{
				sqlType = ConvertSqlServerType(type);
				return true;
			}
			if (((EdmType)type).NamespaceName == "System")
			{
				return TryConvertSystemType(type, out sqlType);
			}
			Logger.Error("Unhandled namespace " + ((EdmType)type).NamespaceName);
			throw new NotImplementedException("Unhandled namespace " + ((EdmType)type).NamespaceName);
		}
	}
}
