/*
 * Runs a local Python SMTP server as an xUnit class fixture and sends real messages to it through
 * GarroDor. The server writes each accepted message to its spool folder as an .eml file, and the
 * tests check the headers and body found there. They also check the values that the credential
 * properties read back, and the failure result for a wrong password.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Mail;
using RalviNex;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Starts the SMTP stand-in (stubs/smtp/server.py) on 127.0.0.1:587, where App.config points
    /// mailSettings, with one login and password and a spool folder of its own.
    /// </summary>
    public class SmtpStandIn : IDisposable
    {
        public const string Login = "tester";
        public const string Password = "letmein";
        /// <summary>
        /// A fresh GUID in the folder name gives each fixture instance its own spool, so files from
        /// other runs never appear in Messages().
        /// </summary>
        public readonly string Spool = Path.Combine(Path.GetTempPath(), "garrodor-spool-" + Guid.NewGuid().ToString("N"));
        readonly Process process;

        public SmtpStandIn()
        {
            string root = AppDomain.CurrentDomain.BaseDirectory;
            // This climbs from the test output folder one parent at a time until it reaches the
            // folder that contains stubs/smtp/server.py. That folder becomes the working directory
            // for the relative script path.
            while (!File.Exists(Path.Combine(root, "stubs", "smtp", "server.py")))
                root = Path.GetDirectoryName(root.TrimEnd(Path.DirectorySeparatorChar));
            ProcessStartInfo start = new ProcessStartInfo("/usr/bin/python3", "stubs/smtp/server.py \"" + Spool + "\" " + Login + " " + Password + " 587");
            start.WorkingDirectory = root;
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;
            process = Process.Start(start);
            // This blocks until the script prints its first line. A line starting with "listening"
            // means the port is open, so no test can send before the server is ready.
            string line = process.StandardOutput.ReadLine();
            if (line == null || !line.StartsWith("listening"))
                throw new InvalidOperationException("the SMTP stand-in did not start on port 587");
        }

        public string[] Messages()
        {
            // Returns the full text of every spooled message, in the order the file system lists
            // them.
            return Directory.GetFiles(Spool, "*.eml").Select(File.ReadAllText).ToArray();
        }

        public void Dispose()
        {
            // The process is killed and waited on before the spool is deleted, so the server
            // cannot still be writing into the folder while it is removed.
            process.Kill();
            process.WaitForExit();
            Directory.Delete(Spool, true);
        }
    }

    /// <summary>
    /// xUnit creates one SmtpStandIn for the whole class, so every test shares a single spool. That
    /// is why each test sends with its own subject and Received picks out the message by that
    /// subject.
    /// </summary>
    public class GarroDorTests : IClassFixture<SmtpStandIn>
    {
        readonly SmtpStandIn server;

        public GarroDorTests(SmtpStandIn server)
        {
            this.server = server;
        }

        GarroDor NewMailer(string subject)
        {
            GarroDor mailer = new GarroDor();
            mailer.UserName = SmtpStandIn.Login;
            mailer.Password = SmtpStandIn.Password;
            mailer.EmailFrom = "sender@example.com";
            mailer.EmailFromDisplayName = "Sender Name";
            mailer.EmailTo = "alice@example.com, carl@example.com";
            mailer.EmailToDisplayName = "Alice, Carl";
            mailer.Subject = subject;
            return mailer;
        }

        string Received(string subject)
        {
            // Single throws unless exactly one spooled message carries this exact subject line,
            // ending in CRLF. A missing message or a duplicate therefore fails the test.
            return server.Messages().Single(m => m.Contains("Subject: " + subject + "\r\n"));
        }

        [Fact]
        public void SendEmail_DeliversToCcAndBcc()
        {
            GarroDor mailer = NewMailer("Plain send");
            mailer.EmailToCC = "dave@example.com, erin@example.com";
            mailer.EmailToCCDisplayName = "Dave";
            mailer.EmailToBCC = "bob@example.com";
            mailer.Body = "Hello in plain text";
            mailer.EmailBodyType = GarroDor.EmailBodyTypes.Text;
            Exception exObj;

            Assert.Equal(1, mailer.sendEmail(out exObj));
            Assert.Null(exObj);
            string message = Received("Plain send");
            Assert.Contains("X-Envelope-From: sender@example.com\r\n", message);
            // The envelope header lists every recipient, the BCC address included. The header
            // block after Date must not contain that address.
            Assert.Contains("X-Envelope-To: alice@example.com, carl@example.com, dave@example.com, erin@example.com, bob@example.com\r\n", message);
            Assert.Contains("From: \"Sender Name\" <sender@example.com>\r\n", message);
            Assert.Contains("Sender: \"Example Mailer Testing\" <sender@example.com>\r\n", message);
            Assert.Contains("To: \"Alice\" <alice@example.com>, \"Carl\" <carl@example.com>\r\n", message);
            // There are two CC addresses but only one display name, so the second recipient is
            // expected to be shown with the local part of its address as its name.
            Assert.Contains("Cc: \"Dave\" <dave@example.com>, \"erin\" <erin@example.com>\r\n", message);
            Assert.DoesNotContain("bob@example.com", message.Substring(message.IndexOf("\r\nDate:")));
            Assert.Contains("Content-Type: text/plain", message);
            Assert.Contains("Hello in plain text", message);
        }

        [Fact]
        public void SendEmailWithAttachments_DeliversTheAttachment()
        {
            GarroDor mailer = NewMailer("With attachment");
            mailer.Body = "<p>See the report</p>";
            mailer.IsAttachment = true;
            Hashtable attachments = new Hashtable();
            attachments["report.bin"] = new MemoryStream(new byte[] { 0, 1, 2, 250, 251, 252 });
            Exception exObj;

            Assert.Equal(1, mailer.sendEmail(attachments, out exObj));
            Assert.Null(exObj);
            string message = Received("With attachment");
            // The header is lowercased before the check so that any casing of Content-Type passes.
            Assert.Contains("content-type: text/html", message.ToLowerInvariant());
            Assert.Contains("<p>See the report</p>", message);
            Assert.Contains("filename=report.bin", message);
            // The attachment bytes are expected in the message as Base64 text.
            Assert.Contains(Convert.ToBase64String(new byte[] { 0, 1, 2, 250, 251, 252 }), message);
        }

        [Fact]
        public void UserNameAndPassword_AreHeldAsCiphertext()
        {
            GarroDor mailer = NewMailer("Not sent");
            mailer.EmailFromPassword = SmtpStandIn.Password;

            foreach (string cipher in new[] { mailer.UserName, mailer.Password, mailer.EmailFromPassword })
                Assert.Equal(8, Convert.FromBase64String(cipher).Length);
            Assert.NotEqual(SmtpStandIn.Login, mailer.UserName);
            Assert.NotEqual(SmtpStandIn.Password, mailer.Password);
            Assert.Equal(mailer.Password, mailer.EmailFromPassword);
        }

        [Fact]
        public void SendEmail_WithAWrongPasswordFails()
        {
            GarroDor mailer = NewMailer("Wrong password");
            mailer.Password = "not the password";
            mailer.Body = "never sent";
            // The spool is counted before the failed send, so the final check shows that the
            // rejected message added no file.
            int spooled = server.Messages().Length;
            Exception exObj;

            // A failed send returns -1. The exception comes back through the out parameter rather
            // than being thrown, and it carries the server's 535 reply.
            Assert.Equal(-1, mailer.sendEmail(out exObj));
            Assert.IsType<SmtpException>(exObj);
            Assert.Contains("535", exObj.Message);
            Assert.Equal(spooled, server.Messages().Length);
        }
    }
}
