using Injection.Shared;
using Xunit;

namespace Enterprise.Tests.P113
{
    public class InjectTarget
    {
        public static string Run(CallHelperTests.Control control, int a, string b) { return b + a; }
        public static string WrongFirst(int a) { return ""; }
    }

    public class CallHelperTests
    {
        public class Control { }

        static readonly string OwnPath = typeof(CallHelperTests).Assembly.Location;

        [Fact]
        public void GetMethodResolvesAMethodOfALoadedAssemblyTakingTheControlFirst()
        {
            var method = CallHelper.GetMethod(OwnPath, typeof(InjectTarget).FullName, "Run", typeof(Control).FullName);

            var args = CallHelper.PrependArgumentToArgumentsList(new object[] { 7, "x" }, new Control());
            Assert.Equal("x7", method.Invoke(null, args));
            Assert.Equal("Run(Control control, Int32 a, String b)", CallHelper.GetMethodSignature(method));
            Assert.Equal(new object[] { 7, "x" }, CallHelper.RemoveFirstArgumentFromArgumentsList(args));
        }

        [Fact]
        public void EachFailingStepThrowsItsNumberedException()
        {
            var type = typeof(InjectTarget).FullName;
            var control = typeof(Control).FullName;

            Assert.Equal(2, Assert.Throws<CannotFindAssemblyException>(() => CallHelper.GetMethod("/nowhere/x.dll", type, "Run", control)).ExType);
            Assert.Equal(3, Assert.Throws<CannotFindTypeException>(() => CallHelper.GetMethod(OwnPath, "No.Such.Type", "Run", control)).ExType);
            Assert.Equal(4, Assert.Throws<CannotFindMethodException>(() => CallHelper.GetMethod(OwnPath, type, "Missing", control)).ExType);
            var wrongFirst = Assert.Throws<InvalidFirstArgumentException>(() => CallHelper.GetMethod(OwnPath, type, "WrongFirst", control));
            Assert.Equal(5, wrongFirst.ExType);
            Assert.Equal(control, wrongFirst.Message);
        }

        [Fact]
        public void ArgumentListsOfNothingGiveTheControlAloneAndBackNull()
        {
            var control = new Control();

            Assert.Equal(new object[] { control }, CallHelper.PrependArgumentToArgumentsList(null, control));
            Assert.Null(CallHelper.RemoveFirstArgumentFromArgumentsList(new object[0]));
            Assert.Equal("", CallHelper.GetMethodSignature(null));
        }
    }
}
