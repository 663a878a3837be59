-- Turns the references [{0}] of temporary table [{1}] from the exported keys of the referenced table (@tableName) into its imported keys, mapped in {2}.
UPDATE tmp
SET tmp.[{0}] = map.[TargetId]
FROM [{1}] AS tmp
INNER JOIN {2} AS map ON map.[Identifier] = @identifier AND map.[TableName] = @tableName AND map.[SourceId] = tmp.[{0}]
