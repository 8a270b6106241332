/*
 * Provides Android versions of the app's OS services through the BootstrapActivity: locale,
 * bundled assets, mail with an attachment, app version, keyboard and external storage files.
 * SaveFile, OpenFile, FilesInDir and DeleteFile each check a permission and the storage state
 * before delegating to the base class. All but DeleteFile first resolve the name under the app's
 * external files directory. Failures surface as plain exceptions with a message.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Views.InputMethods;
using AndroidX.Core.Content;
using Java.IO;
using Java.Util;
using Evravan.Forms.Services;
using Environment = Android.OS.Environment;
using File = Java.IO.File;
using Path = System.IO.Path;
using Uri = Android.Net.Uri;

namespace Evravan.Forms.Droid.Services
{
    public class OSService : AbstractOSService
    {
        private readonly BootstrapActivity _activity;
        private readonly IConstants _constants;

        public OSService(Android.App.Activity activity, IConstants constants)
        {
            _activity = (BootstrapActivity) activity;
            _constants = constants;
        }

        public override string PreferredSystemLocalization
        {
            get
            {
                var locale = Locale.Default.Language;

                // Only English, German and Italian pass through; any other language, such as fr,
                // yields en.
                return (locale.Equals("en") || locale.Equals("de") || locale.Equals("it")) ? locale : "en";
            }
        }

        /// <summary>
        /// Reads from the APK's bundled assets, not from storage.
        /// </summary>
        public override Stream OpenAppFile(string name) => _activity.Assets.Open(name);

        public override async Task<bool> SendMail(string recipient, string title, string body, Stream fileStream)
        {
            // The attachment is saved as a file named after the title. SaveFile and fullpath both
            // resolve localPath through GetFullPath, so the URI points at the saved file.
            var localPath = Path.Combine(_constants.FileDirPath, title);
            var fullpath = GetFullPath(localPath);

            await SaveFile(localPath, fileStream);

            var email = new Intent(Intent.ActionSend);
            email.SetType("message/rfc822");
            email.PutExtra(Intent.ExtraEmail, new[] {recipient});
            email.PutExtra(Intent.ExtraSubject, title);
            email.PutExtra(Intent.ExtraText, body);

            var javaFile = new File(fullpath);
            // From Android N on, file URIs cannot be shared with other apps, so a content URI is
            // used instead, from the FileProvider whose authority is the package name plus
            // .provider.
            var fileUri = Build.VERSION.SdkInt < BuildVersionCodes.N
                ? Uri.FromFile(javaFile)
                : FileProvider.GetUriForFile(_activity, _activity.PackageName + ".provider", javaFile);

            email.PutExtra(Intent.ExtraStream, fileUri);

            // Result is awaited through the activity using its e-mail request code.
            return await _activity.StartActivityForResultAsync(Intent.CreateChooser(email, "E-Mail"), BootstrapActivity.EmailRequestCode);
        }

        public override string GetAppVersion()
        {
            // Flags of 0 request plain package info; VersionName is the user-facing version
            // string.
            var info = _activity.PackageManager.GetPackageInfo(_activity.PackageName, 0);

            return info.VersionName;
        }

        public override void HideKeyboard()
        {
            var inputMethodManager = _activity.GetSystemService("input_method") as InputMethodManager;
            // When no view has focus, a new unattached view stands in.
            var view = _activity.CurrentFocus ?? new View(_activity);

            inputMethodManager.HideSoftInputFromWindow(view.WindowToken, HideSoftInputFlags.None);
        }

        public override async Task SaveFile(string name, Stream data)
        {
            var rights = await _activity.HasWriteExternalStoragePermission();
            // The checks run before any path work, so a denied permission stops the call before
            // storage is touched.
            if (!rights)
                throw new Exception("No rights to save file!");

            // Writing needs the state mounted; the read methods also accept mounted_ro.
            if (Environment.ExternalStorageState != "mounted")
                throw new Exception("Media is not ready! Status: " + Environment.ExternalStorageState);

            var fullPath = GetFullPath(name);

            await base.SaveFile(fullPath, data);
        }

        public override Stream OpenFile(string name)
        {
            // Waits synchronously on the permission check, since this method is not async.
            var rights = _activity.HasReadExternalStoragePermission().Result;
            if (!rights)
                throw new Exception("No rights to read file!");

            if (Environment.ExternalStorageState != "mounted" &&
                Environment.ExternalStorageState != "mounted_ro")
                throw new Exception("Media is not ready and not readonly! Status: " +
                                    Environment.ExternalStorageState);

            var fullPath = GetFullPath(name);
            return base.OpenFile(fullPath);
        }

        public override async Task<IEnumerable<string>> FilesInDir(string dirName)
        {
            var rights = await _activity.HasReadExternalStoragePermission();
            if (!rights)
                throw new Exception("No rights to read file!");

            if (Environment.ExternalStorageState != "mounted" &&
                Environment.ExternalStorageState != "mounted_ro")
                throw new Exception("Media is not ready and not readonly! Status: " +
                                    Environment.ExternalStorageState);

            var fullPath = GetFullPath(dirName);

            return await base.FilesInDir(fullPath);
        }

        public override async Task DeleteFile(string path)
        {
            var rights = await _activity.HasWriteExternalStoragePermission();
            if (!rights)
                throw new Exception("No rights to save file!");

            if (Environment.ExternalStorageState != "mounted")
                throw new Exception("Media is not ready! Status: " + Environment.ExternalStorageState);

            // The path reaches the base class unchanged, without going through GetFullPath.
            await base.DeleteFile(path);
        }

        private string GetFullPath(string filename)
        {
            // GetExternalFilesDir(null) gives the app's own root directory on external storage.
            var appFolder = _activity.GetExternalFilesDir(null).AbsolutePath;
            return Path.Combine(appFolder, filename);
        }
    }
}
