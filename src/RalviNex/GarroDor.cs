/*
 * Builds one MailMessage from the string properties a caller sets on a GarroDor instance and sends
 * it over SMTP with SSL, optionally with stream attachments taken from a Hashtable. The account
 * name and password are held only in encrypted form through Cryptography.CryptorEngine.Encrypt.
 * They are decrypted with Decrypt at send time to build the SMTP credentials and, when EmailFrom
 * is empty, the sender address. Recipient, CC and BCC lists are comma-separated strings, and their
 * display names are matched to addresses by position. Callers set the properties first, then call
 * one of the sendEmail overloads, which report the outcome through the return code and the out
 * exception.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Net.Mail;
using System.Net;
using System.Collections;

namespace RalviNex
{
    /// <summary>
    /// Sends one message through the SMTP host configured in the calling program's mailSettings,
    /// or smtp.gmail.com where none is configured. Each sendEmail overload returns 1 on success, or
    /// -1 with the caught exception in exObj, and never throws to the caller.
    /// </summary>
    public class GarroDor
    {
        /// <summary>
        /// These initializers encrypt the default account name and password as each instance is
        /// built, so UserName and Password return Base64 ciphertext rather than plain text. Every
        /// Decrypt of them must pass the same hashing flag (true) used here.
        /// </summary>
        string strUserName = Cryptography.CryptorEngine.Encrypt("sampleaccount", true);
        string strPassword = Cryptography.CryptorEngine.Encrypt("<password>", true);
        /// <summary>
        /// Ciphertext of the value assigned through EmailFromPassword.
        /// </summary>
        string strEmailFromPassword;
        /// <summary>
        /// HTML has the value 0, so a new instance whose EmailBodyType is never set sends an HTML
        /// body; set Text explicitly for a plain text body.
        /// </summary>
        public enum EmailBodyTypes
        {
            Text = 1,
            HTML = 0
        }

        public string Body { get; set; }
        public string EmailTo { get; set; }
        public string EmailToDisplayName { get; set; }
        public string EmailFrom { get; set; }
        public string EmailFromPassword
        {
            get { return strEmailFromPassword; }
            set
            {
                // The encrypted value is stored only while the field is null or empty, so the
                // first assignment sticks and later ones are silently ignored. An empty string
                // still produces non-empty ciphertext, so it sticks too, and a null value throws
                // from Encrypt.
                if (string.IsNullOrEmpty(strEmailFromPassword))
                    strEmailFromPassword = Cryptography.CryptorEngine.Encrypt(value, true);
            }
        }
        public string EmailFromDisplayName { get; set; }
        public string EmailToCC { get; set; }
        public string EmailToCCDisplayName { get; set; }
        public string EmailToBCC { get; set; }
        public string EmailToBCCDisplayName { get; set; }
        public string Subject { get; set; }
        public string UserName
        {
            get { return strUserName; }
            set
            {
                // The plain value is encrypted on the way in, so reading UserName back gives
                // ciphertext, not the string that was assigned; Password behaves the same way.
                strUserName = Cryptography.CryptorEngine.Encrypt(value, true);
            }
        }
        public string Password
        {
            get { return strPassword; }
            set
            {
                strPassword = Cryptography.CryptorEngine.Encrypt(value, true);
            }
        }
        /// <summary>
        /// Attachments are added only when this is true and the Hashtable overload is called; the
        /// single-argument overload never looks at it.
        /// </summary>
        public bool IsAttachment { get; set; }
        public EmailBodyTypes EmailBodyType { get; set; }

        /// <summary>
        /// Builds and sends the message without attachments on port 587. It returns 1 with exObj
        /// null on success, or -1 with the caught exception when anything fails, from address
        /// parsing (including a null EmailTo) to the SMTP send.
        /// </summary>
        public int sendEmail(out Exception exObj)
        {
            exObj = null;

            try
            {
                //Creating mail object
                MailMessage mail = new MailMessage();

                string fromDisplayName;
                string strEmailFrom = string.IsNullOrEmpty(EmailFrom) ? Cryptography.CryptorEngine.Decrypt(UserName, true) + "@gmail.com" : EmailFrom;
                fromDisplayName = string.IsNullOrEmpty(EmailFromDisplayName) ? strEmailFrom.Substring(0, strEmailFrom.LastIndexOf("@")) : EmailFromDisplayName;
                //Setting from and to addresses as well as it display name
                mail.From = new MailAddress(strEmailFrom, fromDisplayName);

                string[] strarrToemailIds = EmailTo.Split(new String[] { ", ", "," }, StringSplitOptions.RemoveEmptyEntries);
                // With no display names the array is {""}, so index 0 takes the empty-string
                // branch and every later index throws IndexOutOfRangeException into the catch.
                // Either way the address's local part is used.
                string[] strarrToDisplayNames = !string.IsNullOrEmpty(EmailToDisplayName) ? EmailToDisplayName.Split(new String[] { ", ", "," }, StringSplitOptions.RemoveEmptyEntries) : new string[] { "" };
                
                for (int i = 0; i < strarrToemailIds.Length; i++)
                {
                    string toDisplayName;
                    try
                    {
                        toDisplayName = strarrToDisplayNames[i] == string.Empty ? strarrToemailIds[i].Substring(0, strarrToemailIds[i].LastIndexOf("@")) : strarrToDisplayNames[i];
                    }
                    catch
                    {
                        toDisplayName = strarrToemailIds[i].Substring(0, strarrToemailIds[i].LastIndexOf("@"));
                    }
                    mail.To.Add(new MailAddress(strarrToemailIds[i], toDisplayName));
                }


                //Setting CC Email addresses with their respective display names
                if (!string.IsNullOrEmpty(EmailToCC))
                {
                    // CC here and BCC below use the same split and positional name matching as the
                    // To list, but each block is skipped entirely when its address string is null
                    // or empty.
                    string[] strarrToCCList = EmailToCC.Split(new String[] { ", ", "," }, StringSplitOptions.RemoveEmptyEntries);
                    string[] strarrToCCListDisplayNames = !string.IsNullOrEmpty(EmailToCCDisplayName) ? EmailToCCDisplayName.Split(new String[] { ", ", "," }, StringSplitOptions.RemoveEmptyEntries) : new string[] { "" };
                    
                    for (int i = 0; i < strarrToCCList.Length; i++)
                    {
                        string ccDisplayName;
                        try
                        {
                            ccDisplayName = strarrToCCListDisplayNames[i] == string.Empty ? strarrToCCList[i].Substring(0, strarrToCCList[i].LastIndexOf("@")) : strarrToCCListDisplayNames[i];
                        }
                        catch
                        {
                            ccDisplayName = strarrToCCList[i].Substring(0, strarrToCCList[i].LastIndexOf("@"));
                        }
                        mail.CC.Add(new MailAddress(strarrToCCList[i], ccDisplayName));
                    }
                }

                //Setting BCC Email addresses with their respective display names
                if (!string.IsNullOrEmpty(EmailToBCC))
                {
                    string[] strarrToBCCList = EmailToBCC.Split(new String[] { ", ", "," }, StringSplitOptions.RemoveEmptyEntries);
                    string[] strarrToBCCListDisplayNames = !string.IsNullOrEmpty(EmailToBCCDisplayName) ? EmailToBCCDisplayName.Split(new String[] { ", ", "," }, StringSplitOptions.RemoveEmptyEntries) : new string[] { "" };

                    for (int i = 0; i < strarrToBCCList.Length; i++)
                    {
                        string bccDisplayName;
                        try
                        {
                            bccDisplayName = strarrToBCCListDisplayNames[i] == string.Empty ? strarrToBCCList[i].Substring(0, strarrToBCCList[i].LastIndexOf("@")) : strarrToBCCListDisplayNames[i];
                        }
                        catch
                        {
                            bccDisplayName = strarrToBCCList[i].Substring(0, strarrToBCCList[i].LastIndexOf("@"));
                        }
                        mail.Bcc.Add(new MailAddress(strarrToBCCList[i], bccDisplayName));
                    }
                }

                //Setting Subject and Message Body
                mail.Subject = Subject;
                mail.Body = Body;
                //Setting whether its a plain text or HTML body
                mail.IsBodyHtml = EmailBodyType == EmailBodyTypes.HTML ? true : false;
                //Setting the Priority of Email
                mail.Priority = MailPriority.High;
                // UTF-8 is set for the subject only; the body encoding is not set by this code.
                mail.SubjectEncoding = System.Text.Encoding.UTF8;

                // If From and To addresses and display names are handled already above then we dont handle it here.
                mail.Sender = new MailAddress(string.IsNullOrEmpty(EmailFrom) ? Cryptography.CryptorEngine.Decrypt(UserName, true) + "@gmail.com" : EmailFrom, "Example Mailer Testing");

                //Setting the SMTP host and protocol information
                SmtpClient client = new SmtpClient();
                // new SmtpClient() takes the host from the application's mailSettings
                // configuration when one is present, so the fallback host applies only when none
                // is configured.
                client.Host = string.IsNullOrEmpty(client.Host) ? "smtp.gmail.com" : client.Host;
                // The port is fixed at 587 here, overriding any configured port. The attachment
                // overload does not set a port, so it keeps the configured or default one.
                client.Port = 587;
                //for EnableSsl To search for smpt.com and set Enabls=true Otherwise gmail won't authenticate.........
                client.EnableSsl = true;
                // Decrypt must use the same hashing flag as the Encrypt calls that produced
                // UserName and Password. Otherwise the TripleDES key differs, decryption fails or
                // yields wrong text, and the send ends in -1 or an authentication failure.
                client.Credentials = new NetworkCredential(Cryptography.CryptorEngine.Decrypt(UserName, true), Cryptography.CryptorEngine.Decrypt(Password, true));
                client.EnableSsl = true;
                //Sending the mail
                client.Send(mail);
                // 1 and -1 are the only return values. No exception reaches the caller, so callers
                // must check the code and read exObj.
                return 1;
            }
            catch (Exception ex)
            {
                exObj = ex;
                return -1;
            }
        }

        /// <summary>
        /// Builds the message the same way as the overload above and adds attachments. It sets no
        /// port and enables SSL only after assigning the credentials.
        /// </summary>
        public int sendEmail(Hashtable htblTempAttachments, out Exception exObj)
        {
            exObj = null;

            try
            {
                //Creating mail object
                MailMessage mail = new MailMessage();

                string fromDisplayName;
                string strEmailFrom = string.IsNullOrEmpty(EmailFrom) ? Cryptography.CryptorEngine.Decrypt(UserName, true) + "@gmail.com" : EmailFrom;
                fromDisplayName = string.IsNullOrEmpty(EmailFromDisplayName) ? strEmailFrom.Substring(0, strEmailFrom.LastIndexOf("@")) : EmailFromDisplayName;
                //Setting from and to addresses as well as it display name
                mail.From = new MailAddress(strEmailFrom, fromDisplayName);

                string[] strarrToemailIds = EmailTo.Split(new String[] { ", ", "," }, StringSplitOptions.RemoveEmptyEntries);
                string[] strarrToDisplayNames = !string.IsNullOrEmpty(EmailToDisplayName) ? EmailToDisplayName.Split(new String[] { ", ", "," }, StringSplitOptions.RemoveEmptyEntries) : new string[] { "" };

                for (int i = 0; i < strarrToemailIds.Length; i++)
                {
                    string toDisplayName;
                    try
                    {
                        toDisplayName = strarrToDisplayNames[i] == string.Empty ? strarrToemailIds[i].Substring(0, strarrToemailIds[i].LastIndexOf("@")) : strarrToDisplayNames[i];
                    }
                    catch
                    {
                        toDisplayName = strarrToemailIds[i].Substring(0, strarrToemailIds[i].LastIndexOf("@"));
                    }
                    mail.To.Add(new MailAddress(strarrToemailIds[i], toDisplayName));
                }

                //Setting CC Email addresses with their respective display names
                if (!string.IsNullOrEmpty(EmailToCC))
                {
                    string[] strarrToCCList = EmailToCC.Split(new String[] { ", ", "," }, StringSplitOptions.RemoveEmptyEntries);
                    string[] strarrToCCListDisplayNames = !string.IsNullOrEmpty(EmailToCCDisplayName) ? EmailToCCDisplayName.Split(new String[] { ", ", "," }, StringSplitOptions.RemoveEmptyEntries) : new string[] { "" };

                    for (int i = 0; i < strarrToCCList.Length; i++)
                    {
                        string ccDisplayName;
                        try
                        {
                            ccDisplayName = strarrToCCListDisplayNames[i] == string.Empty ? strarrToCCList[i].Substring(0, strarrToCCList[i].LastIndexOf("@")) : strarrToCCListDisplayNames[i];
                        }
                        catch
                        {
                            ccDisplayName = strarrToCCList[i].Substring(0, strarrToCCList[i].LastIndexOf("@"));
                        }
                        mail.CC.Add(new MailAddress(strarrToCCList[i], ccDisplayName));
                    }
                }

                //Setting BCC Email addresses with their respective display names
                if (!string.IsNullOrEmpty(EmailToBCC))
                {
                    string[] strarrToBCCList = EmailToBCC.Split(new String[] { ", ", "," }, StringSplitOptions.RemoveEmptyEntries);
                    string[] strarrToBCCListDisplayNames = !string.IsNullOrEmpty(EmailToBCCDisplayName) ? EmailToBCCDisplayName.Split(new String[] { ", ", "," }, StringSplitOptions.RemoveEmptyEntries) : new string[] { "" };

                    for (int i = 0; i < strarrToBCCList.Length; i++)
                    {
                        string bccDisplayName;
                        try
                        {
                            bccDisplayName = strarrToBCCListDisplayNames[i] == string.Empty ? strarrToBCCList[i].Substring(0, strarrToBCCList[i].LastIndexOf("@")) : strarrToBCCListDisplayNames[i];
                        }
                        catch
                        {
                            bccDisplayName = strarrToBCCList[i].Substring(0, strarrToBCCList[i].LastIndexOf("@"));
                        }
                        mail.Bcc.Add(new MailAddress(strarrToBCCList[i], bccDisplayName));
                    }
                }

                // Attachments
                if (IsAttachment && htblTempAttachments != null && htblTempAttachments.Count > 0)
                {
                    // Each key's ToString becomes the attachment name, and each value must be a
                    // Stream; any other value type throws InvalidCastException and the method
                    // returns -1. Attachment reads the stream during Send, so the streams must
                    // stay open until this method returns.
                    foreach (object strFile in htblTempAttachments.Keys)
                    {
                        mail.Attachments.Add(new Attachment((Stream)htblTempAttachments[strFile], strFile.ToString()));
                    }
                }

                //Setting Subject and Message Body
                mail.Subject = Subject;
                mail.Body = Body;
                //Setting whether its a plain text or HTML body
                mail.IsBodyHtml = EmailBodyType == EmailBodyTypes.HTML ? true : false;
                //Setting the Priority of Email
                mail.Priority = MailPriority.High;
                mail.SubjectEncoding = System.Text.Encoding.UTF8;

                // If From and To addresses and display names are handled already above then we dont handle it here.
                mail.Sender = new MailAddress(string.IsNullOrEmpty(EmailFrom) ? Cryptography.CryptorEngine.Decrypt(UserName, true) + "@gmail.com" : EmailFrom, "Example Mailer Testing");

                //Setting the SMTP host and protocol information
                SmtpClient client = new SmtpClient();
                client.Host = string.IsNullOrEmpty(client.Host) ? "smtp.gmail.com" : client.Host;
                //for EnableSsl To search for smpt.com and set Enabls=true Otherwise gmail won't authenticate.........
                client.Credentials = new NetworkCredential(Cryptography.CryptorEngine.Decrypt(UserName, true), Cryptography.CryptorEngine.Decrypt(Password, true));
                client.EnableSsl = true;
                //Sending the mail
                client.Send(mail);
                return 1;
            }
            catch (Exception ex)
            {
                exObj = ex;
                return -1;
            }
        }
    }
}
