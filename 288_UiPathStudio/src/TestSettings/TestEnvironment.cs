namespace TestSettings
{
    public class TestEnvironment
    {
        /// <summary>
        /// Names the TestRun setting and the values it can take, so a run can pick which tests to
        /// target.
        /// </summary>
        public class TestRun
        {
            /// <summary>
            /// Name of the setting; Values holds what it may be set to.
            /// </summary>
            public const string Key = "TestRun";

            /// <summary>
            /// Only Local is meant for machines outside the build server; the other two choose
            /// between the smoke subset and the full set.
            /// </summary>
            public enum Values
            {
                /// <summary>
                /// Tests run with this environment will only target the tests marked as Smoke
                /// </summary>
                SmokeTests,

                /// <summary>
                /// Tests run with this environment will target all the described in the csprojs that consume us
                /// </summary>
                AllTests,

                /// <summary>
                /// Identifier we should use when writing tests locally. It will tell the compiler that we are not running on TeamCity,
                /// thus making sure no wrong leftovers end up on TeamCity
                /// </summary>
                Local
            }
        }

        /// <summary>
        /// Tests marked with the my attribute should not be ran. It is meant to mark some very flaky tests
        /// that we would like to have, which are not of the highest importance now, which should not fail the build in case of error.
        /// </summary>
        public const string ENABLE_STUDIO_FLAKY_TESTS = nameof(ENABLE_STUDIO_FLAKY_TESTS);
    }
}
