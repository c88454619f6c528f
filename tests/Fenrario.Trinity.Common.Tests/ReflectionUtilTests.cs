/*
 * Checks which name GetCurrentEntryAssemblyName falls back to: the argument as given, else the
 * value configured for the calling program.
 */
using Fenrario.Trinity.Common.Utilities;
using Xunit;

namespace Fenrario.Trinity.Common.Tests
{
    public class ReflectionUtilTests
    {
        [Fact]
        public void WithoutAnEntryAssemblyTheArgumentThenTheAppSettingIsTheName()
        {
            Assert.Equal("Given.Program", ReflectionUtil.GetCurrentEntryAssemblyName("Given.Program"));
            Assert.Equal("Calling.Program", ReflectionUtil.GetCurrentEntryAssemblyName());
        }
    }
}
