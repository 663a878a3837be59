/*
 * Provides xUnit fact and theory attributes that set their own Skip in the constructor from the
 * environment, through TestSelector. Nightly and Local variants run only when TestRun matches
 * AllTests or Local, compared without regard to case. RequiresUserInteractive variants skip
 * outside an interactive session. Flaky variants run only when ENABLE_STUDIO_FLAKY_TESTS is
 * exactly "1".
 */
using System.Runtime.CompilerServices;
using TestSettings;
using Xunit;
namespace UiPath.Studio.Tests.Common;

public class NightlyTestUIFactAttribute : UIFactAttribute
{
	public NightlyTestUIFactAttribute()
	{
		TestSelector.SkipIfVariableNotSet(this, "TestRun", TestEnvironment.TestRun.Values.AllTests);
	}
}

public class NightlyTestUITheoryAttribute : UITheoryAttribute
{
	public NightlyTestUITheoryAttribute()
	{
		TestSelector.SkipIfVariableNotSet(this, "TestRun", TestEnvironment.TestRun.Values.AllTests);
	}
}

public class LocalTestUIFactAttribute : UIFactAttribute
{
	public LocalTestUIFactAttribute()
	{
		TestSelector.SkipIfVariableNotSet(this, "TestRun", TestEnvironment.TestRun.Values.Local);
	}
}

public class LocalTestUITheoryAttribute : UITheoryAttribute
{
	public LocalTestUITheoryAttribute()
	{
		TestSelector.SkipIfVariableNotSet(this, "TestRun", TestEnvironment.TestRun.Values.Local);
	}
}

public class RequiresUserInteractiveFactAttribute : WpfFactAttribute
{
	public RequiresUserInteractiveFactAttribute()
	{
		TestSelector.SkipIfNotUserInteractive(this);
	}
}

public class RequiresUserInteractiveTheoryAttribute : WpfTheoryAttribute
{
	public RequiresUserInteractiveTheoryAttribute()
	{
		TestSelector.SkipIfNotUserInteractive(this);
	}
}

public class FlakyTheoryAttribute : TheoryAttribute
{
	public string JiraId { get; set; }
	public FlakyTheoryAttribute()
	{
		// This overload keeps any Skip already set by the base attribute and otherwise skips
		// unless the variable equals "1".
		TestSelector.SkipIfVariableNotSet(this, "ENABLE_STUDIO_FLAKY_TESTS");
	}
}

public class FlakyFactAttribute : FactAttribute
{
	public string JiraId { get; set; }
	public FlakyFactAttribute()
	{
		TestSelector.SkipIfVariableNotSet(this, "ENABLE_STUDIO_FLAKY_TESTS");
	}
}
public class FlakyWpfTheoryAttribute : WpfTheoryAttribute
{
	public string JiraId { get; set; }
	public FlakyWpfTheoryAttribute()
	{
		TestSelector.SkipIfVariableNotSet(this, "ENABLE_STUDIO_FLAKY_TESTS");
	}
}

public class FlakyWpfFactAttribute : WpfFactAttribute
{
	public string JiraId { get; set; }
	public FlakyWpfFactAttribute()
	{
		TestSelector.SkipIfVariableNotSet(this, "ENABLE_STUDIO_FLAKY_TESTS");
	}
}
