/*
 * Sends one HTML mail into a fresh temp pickup directory instead of a server, then reads the
 * single written file and checks the sender, recipients, body and attachment name. Host, port and
 * sender are not set here, so they come from the test configuration. The ConfigurationManager
 * collection keeps this test from running in parallel with others that share that state.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Text;
using Fenrario.Trinity.Common.Utilities.Mail;
using Xunit;

namespace Fenrario.Trinity.Common.Tests
{
    [Collection("ConfigurationManager")]
    public class MailHandlerTests
    {
        [Fact]
        public void SendEmailWritesOneMessageWithTheSettingsRecipientsAndAttachment()
        {
            var pickup = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
            var handler = new MailHandler { SmtpDeliveryMethod = SmtpDeliveryMethod.SpecifiedPickupDirectory, PickupDirectoryLocation = pickup };
            Assert.Equal("localhost", handler.Host);
            Assert.Equal(2525, handler.Port);

            var attachment = new Attachment(new MemoryStream(Encoding.ASCII.GetBytes("log")), "turbine3.log");
            handler.SendEmail("a@x.example;b@x.example", "Alarm", "<html><body>Turbine 3 stopped", true, new[] { attachment });

            var message = File.ReadAllText(Directory.GetFiles(pickup).Single());
            Assert.Contains("scada@plant.example", message);
            // Recipients given with semicolons are expected in the message joined by a comma and a
            // space.
            Assert.Contains("a@x.example, b@x.example", message);
            // The body is passed without closing tags, so the handler is expected to close the
            // body and html elements.
            Assert.Contains("<html><body>Turbine 3 stopped</body></html>", message);
            Assert.Contains("turbine3.log", message);
            // An empty recipient string must be rejected with ArgumentException or a subclass of
            // it.
            Assert.ThrowsAny<ArgumentException>(() => handler.SendEmail("", "Alarm", "body"));
            Directory.Delete(pickup, true);
        }
    }
}
