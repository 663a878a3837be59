-- Read view over the run results, as they stood on 2020-04-09; migration 202006172130 replaces it.
CREATE VIEW [dbo.rep].ExecutionResults_v
AS
SELECT
	[project_id], [passed], [failed], [no_result], [reporting_date]
FROM [dbo.rep].ExecutionResults
