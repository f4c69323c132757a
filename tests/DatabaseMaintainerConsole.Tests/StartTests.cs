using System;
using DatabaseMaintainerConsole;
using Xunit;

namespace DatabaseMaintainerConsole.Tests
{
    /// <summary>
    /// The console's argument checks, run through Main before it needs a display or the Windows service.
    /// </summary>
    public class StartTests
    {
        [Theory]
        [InlineData(null)]
        [InlineData(new object[] { new string[0] })]
        [InlineData(new object[] { new[] { "ADM", "ACS" } })]
        public void Missing_or_surplus_arguments_end_with_the_failed_code(string[] args)
        {
            Assert.Equal(DatabaseMaintenanceOperations.FailedResult, Program.Main(args));
        }

        [Fact]
        public void An_unknown_product_name_escapes_Main()
        {
            var exception = Assert.Throws<ArgumentException>(() => Program.Main(new[] { "--AXS" }));
            Assert.Contains("'AXS'", exception.Message);
        }
    }
}
