-- Inserts the rows of temporary table [{1}] into {0}, keys as exported.
INSERT INTO {0} ({2})
SELECT {3}
FROM [{1}] AS tmp
