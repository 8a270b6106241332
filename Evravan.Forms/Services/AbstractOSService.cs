using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace Evravan.Forms.Services
{
    /// <summary>
    /// Base for the platform OS services. The file methods work on full paths in the file system;
    /// platform classes map their names to full paths and call these.
    /// </summary>
    public abstract class AbstractOSService : IOSService
    {
        public abstract string PreferredSystemLocalization { get; }

        public abstract void HideKeyboard();

        public abstract Stream OpenAppFile(string name);

        public abstract Task<bool> SendMail(string recipient, string title, string body, Stream attachment);

        public abstract string GetAppVersion();

        /// <summary>
        /// Creates the directory if needed and writes the stream into the file, replacing an
        /// existing one.
        /// </summary>
        public virtual async Task SaveFile(string fullPath, Stream data)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(fullPath));
            using (var fileStream = File.Create(fullPath))
            {
                await data.CopyToAsync(fileStream);
            }
        }

        public virtual Stream OpenFile(string fullPath)
        {
            return File.OpenRead(fullPath);
        }

        /// <summary>
        /// Returns the full paths of the files in the directory; none while it does not exist yet.
        /// </summary>
        public virtual Task<IEnumerable<string>> FilesInDir(string dirPath)
        {
            return Task.FromResult<IEnumerable<string>>(Directory.Exists(dirPath) ? Directory.GetFiles(dirPath) : new string[0]);
        }

        public virtual Task DeleteFile(string path)
        {
            File.Delete(path);
            return Task.CompletedTask;
        }
    }
}
