using System.IO;
using System.Threading.Tasks;

namespace Evravan.Forms.Services
{
    /// <summary>
    /// Platform functions: files, mail, keyboard and the app version.
    /// </summary>
    public interface IOSService
    {
        string PreferredSystemLocalization { get;  }

        void HideKeyboard();

        /// <summary>
        /// Opens a file bundled with the app, as opposed to OpenFile, which opens a user file.
        /// </summary>
        Stream OpenAppFile(string name);

        Stream OpenFile(string name);

        Task SaveFile(string name, Stream data);

        /// <summary>
        /// Deletes the file at the given path.
        /// </summary>
        Task DeleteFile(string path);

        Task<System.Collections.Generic.IEnumerable<string>> FilesInDir(string dirName);

        /// <summary>
        /// Sends a mail to a specific recipient.
        /// </summary>
        /// <param name="recipient">Recipient.</param>
        /// <param name="title">Subject.</param>
        /// <param name="body">Body.</param>
        /// <param name="attachment">The file parameter.</param>
        Task<bool> SendMail(string recipient, string title, string body, Stream attachment);

        /// <summary>
        /// Returns the installed app version for display and reports.
        /// </summary>
        string GetAppVersion();
    }
}
