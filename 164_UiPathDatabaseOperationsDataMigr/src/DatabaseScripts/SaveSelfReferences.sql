-- Keeps aside, in {0}, the self references [{2}] of temporary table [{3}]: the row's exported key [{1}] and the exported key it refers to.
INSERT INTO {0} ([Identifier], [TableName], [ColumnName], [TargetId], [ColumnValueInSource])
SELECT @identifier, @table, @fkColumn, tmp.[{1}], tmp.[{2}]
FROM [{3}] AS tmp
WHERE tmp.[{2}] IS NOT NULL
