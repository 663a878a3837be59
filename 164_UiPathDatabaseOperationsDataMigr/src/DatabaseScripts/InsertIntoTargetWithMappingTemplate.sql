-- Inserts the rows of temporary table [{1}] into {0} and maps, in {5}, each exported key [{4}] to the key generated for its row.
MERGE INTO {0} AS target
USING [{1}] AS tmp ON 1 = 0
WHEN NOT MATCHED THEN INSERT ({2}) VALUES ({3})
OUTPUT @identifier, N'{0}', tmp.[{4}], inserted.[{4}] INTO {5} ([Identifier], [TableName], [SourceId], [TargetId]);
