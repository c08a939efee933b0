/*
 * Reads a login, password, recipient, subject and body from the command line, plus optional cc,
 * bcc and attachment options, and sends one message through GarroDor. It prints the numeric result
 * of sendEmail and the message of any exception that sendEmail hands back.
 */
using System;
using System.Collections;
using System.IO;
using RalviNex;

namespace MailExample
{
    /// <summary>
    /// Sends one message with GarroDor through the SMTP host in App.config (localhost:587).
    /// mono MailExample.exe LOGIN PASSWORD TO SUBJECT BODY [--cc LIST] [--bcc LIST] [--attach FILE]
    /// </summary>
    class Program
    {
        static int Main(string[] args)
        {
            // Five positional arguments followed by option/value pairs always make an odd count,
            // so an even count means an option without its value. Exit code 2 is used for every
            // usage error.
            if (args.Length < 5 || args.Length % 2 == 0)
            {
                Console.Error.WriteLine("usage: mono MailExample.exe LOGIN PASSWORD TO SUBJECT BODY [--cc LIST] [--bcc LIST] [--attach FILE]");
                return 2;
            }
            GarroDor mailer = new GarroDor();
            mailer.UserName = args[0];
            mailer.Password = args[1];
            mailer.EmailTo = args[2];
            mailer.Subject = args[3];
            mailer.Body = args[4];
            string strAttachment = null;
            // Options are read two at a time, so args[i + 1] always exists because of the
            // odd-count check above. A repeated option overwrites the earlier value.
            for (int i = 5; i < args.Length; i += 2)
            {
                if (args[i] == "--cc") mailer.EmailToCC = args[i + 1];
                else if (args[i] == "--bcc") mailer.EmailToBCC = args[i + 1];
                else if (args[i] == "--attach") strAttachment = args[i + 1];
                else
                {
                    Console.Error.WriteLine("unknown option " + args[i]);
                    return 2;
                }
            }

            Exception exObj;
            int result;
            if (string.IsNullOrEmpty(strAttachment))
            {
                result = mailer.sendEmail(out exObj);
            }
            else
            {
                // The stream stays open only for the duration of sendEmail and is disposed as soon
                // as it returns. The attachment table maps the bare file name, without its folder,
                // to that stream.
                using (FileStream stream = File.OpenRead(strAttachment))
                {
                    mailer.IsAttachment = true;
                    Hashtable htblAttachments = new Hashtable();
                    htblAttachments[Path.GetFileName(strAttachment)] = stream;
                    result = mailer.sendEmail(htblAttachments, out exObj);
                }
            }
            // Exit code 0 is returned whether or not the send worked, so callers must read the
            // printed result and exception to tell.
            Console.WriteLine("sendEmail: " + result);
            Console.WriteLine("exObj: " + (exObj == null ? "(none)" : exObj.Message));
            return 0;
        }
    }
}
