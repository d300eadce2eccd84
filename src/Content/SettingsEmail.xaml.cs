/*
 * Code-behind for the email settings view. It shows the stored password decrypted in the password
 * box and stores it encrypted again whenever it changes.
 */
using HivModellingTool.Properties;
using HivModellingTool.Utils;
using System.Windows;
using System.Windows.Controls;

namespace HivModellingTool.Content
{
    public partial class SettingsEmail
    {
        public SettingsEmail()
        {
            InitializeComponent();
            PwdBox.Password = SecureStringManager.ToInsecureString(SecureStringManager.DecryptString(Settings.Default.Password));
        }

        protected void pwdBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            Settings.Default.Password = SecureStringManager.EncryptString(PwdBox.SecurePassword);
        }
    }
}
