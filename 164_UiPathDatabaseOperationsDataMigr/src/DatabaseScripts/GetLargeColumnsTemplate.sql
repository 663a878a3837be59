-- The rows of temporary table [{2}] whose large column {1} holds an external file name (starting with {3}), with their keys {0}.
SELECT {0}, [{1}]
FROM [{2}]
WHERE CAST([{1}] AS VARCHAR(MAX)) LIKE '{3}%'
