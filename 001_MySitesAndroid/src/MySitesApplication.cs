using System;
using Android.App;
using Android.Runtime;

namespace MySites.Android
{
    /// <summary>
    /// The application object. It keeps the activity in front, which BaseActivity reports when it
    /// resumes, so that work outliving a screen (the start screen's update check) can show dialogs.
    /// </summary>
    [Application(Label = "@string/ApplicationName", Icon = "@drawable/launcher_icon")]
    public class MySitesApplication : Application
    {
        public MySitesApplication(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// The last resumed activity; null once it is destroyed and none has resumed since.
        /// </summary>
        public Activity CurrentActivity { get; internal set; }
    }
}
