namespace TestSettings
{
    /// <summary>
    /// Constant names for grouping tests, so a run can be filtered down to smoke or known-failing
    /// tests.
    /// </summary>
    public class TestCategory
    {
        /// <summary>
        /// Only the tests marked as smoke tests
        /// </summary>
        public const string Smoke = "Smoke";

        /// <summary>
        /// Only the tests that are expected to fail
        /// </summary>
        public const string Failing = "Failing";
    }
}
