/*
 * Supplies the fixed settings behind IConstants: data file ending and matching patterns, support
 * mail recipient, device name, Bluetooth timing values, file folder and the offered languages. The
 * class is abstract and only FileDirPath is virtual, so a derived class can change the folder
 * while every other value stays fixed.
 */
using System;
using Evravan.Forms.Services;
using Xamarin.Forms.Xaml;

namespace Evravan.Forms
{
    public abstract class CoreConstants : IConstants
    {
        /// <summary>
        /// Both constants hold the same regular expression: any characters, then a literal dot (the
        /// escaped backslash), then the same ending that FileEnding returns.
        /// </summary>
        public const string DataPathsLow = ".*\\.vsdplus";
        public const string DataPathsUp = ".*\\.vsdplus";

        public string FileEnding => "vsdplus";
        public string MailRecipient => "support@pumpdrive.example";
        public string DeviceName => "VSD+";
        public TimeSpan BluetoothDiscoveryTimeout => TimeSpan.FromSeconds(30);
        public TimeSpan BluetoothConnectTimeout => TimeSpan.FromSeconds(60);
        public TimeSpan ReconnectWait => TimeSpan.FromSeconds(5);
        public TimeSpan AfterConnectWait => TimeSpan.FromMilliseconds(250);
        public virtual string FileDirPath => "files";

        public SupportedLanguage[] SupportedLanguages { get; } = {
                SupportedLanguage.English,
                SupportedLanguage.German,
                SupportedLanguage.Italian,
                SupportedLanguage.Spanish,
                SupportedLanguage.Russian,
                SupportedLanguage.French,
                SupportedLanguage.Dutch,
                SupportedLanguage.Chinese,
                SupportedLanguage.Portuguese
            };
    }
}
