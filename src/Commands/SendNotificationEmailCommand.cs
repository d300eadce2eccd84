/*
 * Sends a test notification email using SMTP settings stored in the application settings, and
 * reports progress and outcome as text in MainViewModel.Instance.EmailValidationResult. The stored
 * password is decrypted through SecureStringManager before the credentials are built. Both
 * addresses are checked before any connection is made, and any exception raised while reading
 * settings, decrypting or sending ends as one generic failure message.
 */
using System;
using System.Net;
using System.Net.Mail;
using System.Windows.Input;
using HivModellingTool.Properties;
using HivModellingTool.Utils;
using HivModellingTool.ViewModels;

namespace HivModellingTool.Commands
{
    /// <summary>
    /// Command object to send notification emails with model run results
    /// </summary>
    internal class SendNotificationEmailCommand : ICommand
    {
        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        private void OnCanExecuteChanged(object o, EventArgs e)
        {
            if (CanExecuteChanged != null)
            {
                CanExecuteChanged(o, e);
            }
        }

        public void Execute(object parameter)
        {
            try
            {
                // Set first; every path below overwrites it with the outcome.
                MainViewModel.Instance.EmailValidationResult = "Attempting to send an email";
                string host = Settings.Default.SmtpServer;
                ushort port = Settings.Default.Port;
                string username = Settings.Default.UserName;
                var wsPassword = SecureStringManager.DecryptString(Settings.Default.Password);
                string password = SecureStringManager.ToInsecureString(wsPassword);
                string sourceEmailAddress = Settings.Default.FromEmail;
                string destinationEmailAddress = Settings.Default.ToEmail;
                bool sslEnabled = Settings.Default.EnableSSL;
                string body = Settings.Default.BodyTemplate;
                // The placeholder in the template is filled with fixed test text, not a real model
                // name.
                body = body.Replace("[MODEL_NAME]", "Test model name");

                //We only check email address validity before sending the email
                if (IsValidEmail(sourceEmailAddress) && IsValidEmail(destinationEmailAddress))
                {
                    MailMessage message = new MailMessage();
                    var smtpClient = new SmtpClient(host, port);
                    message.From = new MailAddress(sourceEmailAddress);
                    message.To.Add(destinationEmailAddress);
                    message.Subject = "Test Mail";
                    message.IsBodyHtml = true; //to make message body as html
                    message.Body = body;
                    smtpClient.UseDefaultCredentials = false;
                    // Default credentials are turned off so the configured user name and password
                    // are the ones sent.
                    smtpClient.Credentials = new NetworkCredential(username, password);
                    smtpClient.EnableSsl = sslEnabled;
                    smtpClient.Send(message);
                    MainViewModel.Instance.EmailValidationResult = "Email sent successfully";
                }
                else
                {
                    MainViewModel.Instance.EmailValidationResult = "Source or destination email address is not valid";
                }
            }
            catch (Exception) //Clean the exception so no sensitive info is shown when email sending fails.  
            {
                MainViewModel.Instance.EmailValidationResult = "Sending email failed";
            }
        }

        private bool IsValidEmail(string email)
        {
            try
            {
                var addr = new MailAddress(email);
                return addr.Address == email;
            }
            catch
            {
                return false;
            }
        }
    }
}
