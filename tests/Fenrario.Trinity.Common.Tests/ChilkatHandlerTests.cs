using System;
using Fenrario.Trinity.Common.Utilities.IO;
using Xunit;

namespace Fenrario.Trinity.Common.Tests
{
    /// <summary>
    /// Chilkat's licence check stays in force: the stand-in accepts no unlock code.
    /// </summary>
    public class ChilkatHandlerTests
    {
        [Fact]
        public void FtpHandlerIsRefusedWithoutAnUnlockedComponent()
        {
            Assert.Throws<Exception>(() => new ChilkatFTPHandler());
        }

        [Fact]
        public void ZipHandlerOpensAndCreatesNothingWithoutAnUnlockedComponent()
        {
            var handler = new ChilkatZipHandler();

            Assert.Empty(handler.OpenInMemory("any.zip"));
            Assert.False(handler.CreateZip("any.zip", "secret", "*.txt"));
        }
    }
}
