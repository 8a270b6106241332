/*
 * Read-only settings supplied by an implementation: file naming and location, a mail recipient,
 * Bluetooth timing values and the offered languages.
 */
using System;
using Evravan.Forms.Services;

namespace Evravan.Forms
{
    public interface IConstants
    {
        string FileEnding { get; }

        string MailRecipient { get; }

        TimeSpan BluetoothDiscoveryTimeout { get; }

        TimeSpan BluetoothConnectTimeout { get; }

        TimeSpan ReconnectWait { get; }

        TimeSpan AfterConnectWait { get; }

        string FileDirPath { get; }

        string DeviceName { get; }

        SupportedLanguage[] SupportedLanguages { get; }
    }
}
