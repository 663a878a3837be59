-- Sets the self references [{2}] of the imported rows of {3}, kept in {0}: both the row and the row it refers to are found by their key mappings in {1}.
UPDATE target
SET target.[{2}] = valueMap.[TargetId]
FROM {0} AS selfRef
INNER JOIN {1} AS rowMap ON rowMap.[Identifier] = selfRef.[Identifier] AND rowMap.[TableName] = selfRef.[TableName] AND rowMap.[SourceId] = selfRef.[TargetId]
INNER JOIN {1} AS valueMap ON valueMap.[Identifier] = selfRef.[Identifier] AND valueMap.[TableName] = selfRef.[TableName] AND valueMap.[SourceId] = selfRef.[ColumnValueInSource]
INNER JOIN {3} AS target ON target.$IDENTITY = rowMap.[TargetId]
WHERE selfRef.[Identifier] = @identifier AND selfRef.[TableName] = N'{3}' AND selfRef.[ColumnName] = N'{2}'
