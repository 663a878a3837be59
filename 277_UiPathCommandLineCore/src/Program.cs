namespace UiPath.CommandLine.Core
{
	/// <summary>
	/// The command line's start: the verbs run through <see cref="AppRunner"/> over the tool's own container.
	/// </summary>
	public static class Program
	{
		public static int Main(string[] args) => AppRunner.Run(args, console => new AppContainerBuilder(console));
	}
}
