-- Puts the content of an external file (@value) into the large column [{1}] of the row of temporary table [{0}] whose key [{2}] is @recordId.
UPDATE [{0}]
SET [{1}] = @value
WHERE [{2}] = @recordId
