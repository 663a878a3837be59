-- Counts the rows of temporary table [{1}] whose reference [{0}] has no key mapping of the referenced table (@tableName) in {2}.
SELECT COUNT(*)
FROM [{1}] AS tmp
WHERE tmp.[{0}] IS NOT NULL
  AND NOT EXISTS (SELECT 1 FROM {2} AS map WHERE map.[Identifier] = @identifier AND map.[TableName] = @tableName AND map.[SourceId] = tmp.[{0}])
