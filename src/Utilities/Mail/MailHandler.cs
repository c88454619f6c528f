/*
 * Sends email through one SmtpClient that is configured at construction from application settings:
 * server, port, optional username and password, and a default sender. SendEmail builds a
 * MailMessage from recipients, subject, body and optional attachments, optionally wraps the body
 * in HTML tags, and sends it synchronously. The delivery properties write straight to the shared
 * client, so changes after construction apply to later sends.
 */
using System;
using System.Net;
using System.Net.Mail;
using Fenrario.Trinity.Common.Configuration;

namespace Fenrario.Trinity.Common.Utilities.Mail
{
    public class MailHandler
    {
        #region Fields
        private readonly SmtpClient smtpClient;
        /// <summary>
        /// Used when SendEmail receives no sender; it is read from the DefaultSenderMailAddress
        /// setting, with a built-in fallback.
        /// </summary>
        private string defaultSenderMailAddress;
        #endregion

        #region Interface
        
        public SmtpDeliveryMethod SmtpDeliveryMethod
        {
            get => smtpClient.DeliveryMethod;
            set => smtpClient.DeliveryMethod = value;
        }

        public string PickupDirectoryLocation
        {
            get => smtpClient.PickupDirectoryLocation;
            set => smtpClient.PickupDirectoryLocation = value;
        }

        public ICredentialsByHost Credentials
        {
            set => smtpClient.Credentials = value;
        }

        public bool UseDefaultCredentials
        {
            get => smtpClient.UseDefaultCredentials;
            set => smtpClient.UseDefaultCredentials = value;
        }

        public string Host
        {
            get => smtpClient.Host;
            set => smtpClient.Host = value;
        }

        public int Port
        {
            get => smtpClient.Port;
            set => smtpClient.Port = value;
        }

        private void InitMailSettings()
        {
            // Missing settings fall back to host "N/A" and port 25; the host is not contacted
            // until a send.
            Host = ConfigurationManager.Setting("SMTPserver", "N/A");
            Port = Convert.ToInt32(ConfigurationManager.Setting("SMTPport", 25));
            SmtpDeliveryMethod = SmtpDeliveryMethod.Network;
            var smtpUser = ConfigurationManager.Setting("SMTPuser", null);
            var smtpPassword = ConfigurationManager.Setting("SMTPpassword", null);
            // Explicit credentials are used only when user and password are both non-empty;
            // otherwise the client uses the process's default credentials.
            if (!string.IsNullOrEmpty(smtpUser) && !string.IsNullOrEmpty(smtpPassword))
            {
                // UseDefaultCredentials is switched off before Credentials is assigned, because
                // setting that flag replaces the client's Credentials.
                UseDefaultCredentials = false;
                Credentials = new NetworkCredential(smtpUser, smtpPassword);
            }
            else
            {
                UseDefaultCredentials = true;
            }

            defaultSenderMailAddress = ConfigurationManager.Setting("DefaultSenderMailAddress", "scada@mailhost.example");
        }

        public MailHandler()
        {
            smtpClient = new SmtpClient();
            InitMailSettings();
        }

        public void SendEmail(string emailRecipients, string emailSubject, string emailBody, bool sendAsHtml = false, System.Collections.Generic.IEnumerable<Attachment> attachments = null, string emailSender = null)
        {
            // MailMessage accepts comma-separated recipients, so semicolons are converted, for
            // example "first;second" to "first,second"; a null list becomes empty, which
            // MailMessage rejects with an exception.
            emailRecipients = emailRecipients?.Replace(';', ',') ?? string.Empty;
            emailSender = emailSender ?? defaultSenderMailAddress;

            using (var mailMessage = new MailMessage(emailSender, emailRecipients))
            {
                if (sendAsHtml)
                {
                    // The HTML wrapper is added only where it is missing, checked case-sensitively
                    // after trimming whitespace; a null body throws here.
                    if (!emailBody.TrimStart().StartsWith("<html><body>"))
                    {
                        emailBody = "<html><body>" + emailBody;
                    }

                    if (!emailBody.TrimEnd().EndsWith("</body></html>"))
                    {
                        emailBody += "</body></html>";
                    }

                    mailMessage.IsBodyHtml = true;
                }

                mailMessage.Subject = emailSubject;
                mailMessage.Body = emailBody;
                if (attachments != null)
                {
                    foreach (var attachment in attachments)
                    {
                        // The attachments belong to the message, which is disposed after sending,
                        // so their streams are released with it.
                        mailMessage.Attachments.Add(attachment);
                    }
                }
                
                // Send blocks until the server accepts the message and throws SmtpException on
                // failure.
                smtpClient.Send(mailMessage);
            }
        }
        #endregion
    }
}
