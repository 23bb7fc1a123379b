/*
 * Application subclass that holds the single app instance and the shared database manager, and
 * applies the user's chosen language. The runtime constructor records the instance. OnCreate then
 * installs a crash handler and StrictMode policies, opens and initialises the SQLite database,
 * wraps it in DatabaseManager and applies the saved language. ChangeLanguage stores its locale in
 * mLocale, and OnConfigurationChanged reapplies it on each configuration change so the chosen
 * language outlasts rotations and system locale switches.
 */
using System;
using Android.App;
using Android.Content;
using Android.Runtime;
using SQLite;
using MileLia.Database;
using MileLia.Droid.Database;
using MileLia.Droid.Utilities;
using System.Globalization;
using Java.Util;
using Android.OS;
using Android.Content.Res;
using static Android.OS.StrictMode;

namespace MileLia.Droid
{
    [Application(Debuggable = false, Label = "@string/app_name")]
    public class MileLiaApplication : Application
    {
        private Locale mLocale;
        public static MileLiaApplication Instance
        {
            get;
            private set;
        }
       
        public DatabaseManager DbManager { get; set; }

        public MileLiaApplication(IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
        {
            // Set here rather than in OnCreate, so static access works as soon as the runtime has
            // created the object.
            Instance = this;
        }

        public static MileLiaApplication AppInstance
        {
            get
            {
                return Instance;
            }
        }

        public override void OnCreate()
        {
            base.OnCreate();
            // Uncaught Java exceptions on any thread are routed to the crash report handler.
            Java.Lang.Thread.DefaultUncaughtExceptionHandler = AppCrashReportHandler.GetInstance();
            StrictMode.SetThreadPolicy(new ThreadPolicy.Builder().DetectAll().Build());
            // Logs SQLite and closable objects that are garbage collected without being closed.
            StrictMode.SetVmPolicy(new VmPolicy.Builder().DetectLeakedSqlLiteObjects().DetectLeakedClosableObjects().PenaltyLog().Build());

            // The true argument makes sqlite-net store DateTime values as ticks. The connection
            // stays open for the app's lifetime through DbManager.
            var db = new SQLiteConnection(DatabaseHelper.GetDatabasePath(), true);

            // Schema setup runs on this connection before DatabaseManager is built on it.
            DatabaseHelper.InitDatabase(db);
            DatabaseHelper.ListTableNames(db);
            DbManager = new DatabaseManager(db);
            ChangeLanguage(this, Utility.GetSelectedLanguage());
        }

        public void ChangeLanguage(Context context, string SelectedLanguage)
        {
            Resources resources = context.Resources;
            Configuration configuration = resources.Configuration;

            // An empty selection changes nothing and leaves mLocale as it was.
            if ("" != SelectedLanguage)
            {
                // A key that matches none of these branches leaves mLocale at its earlier value.
                if(SelectedLanguage.Equals(Constants.KEY_ENGLISH_US))
                {
                    mLocale = new Locale(Constants.KEY_LOCALE_ENGLISH);
                }
                else if(SelectedLanguage.Equals(Constants.KEY_ENGLISH_UK))
                {
                    mLocale = new Locale(Constants.KEY_LOCALE_ENGLISH, Constants.KEY_LOCALE_UK_COUNTRY_CODE);
                }
                else if (SelectedLanguage.Equals(Constants.KEY_FRENCH))
                {
                    mLocale = new Locale(Constants.KEY_LOCALE_FRENCH, Constants.KEY_LOCALE_FRANCE_COUNTRY_CODE);
                }
                else if (SelectedLanguage.Equals(Constants.KEY_GERMAN))
                {
                    mLocale = new Locale(Constants.KEY_LOCALE_GERMAN);
                }
                else if (SelectedLanguage.Equals(Constants.KEY_SPANISH))
                {
                    mLocale = new Locale(Constants.KEY_LOCALE_SPANISH);
                }
                else if (SelectedLanguage.Equals(Constants.KEY_CHINESE_TRADITIONAL))
                {
                    mLocale = new Locale(Constants.KEY_LOCALE_CHINESE, Constants.KEY_LOCALE_TAIWAN_COUNTRY_CODE);
                }
                else if (SelectedLanguage.Equals(Constants.KEY_CHINESE_SIMPLIFIED))
                {
                    mLocale = new Locale(Constants.KEY_LOCALE_CHINESE);
                }
                Locale.Default = mLocale;

                // SetLocale exists from API level 17; older versions set the Locale field
                // directly.
                if ((int)Build.VERSION.SdkInt >= 17)
                {
                    configuration.SetLocale(mLocale);
                }
                else
                {
                    configuration.Locale = mLocale;
                }
                resources.UpdateConfiguration(configuration, resources.DisplayMetrics);

                // Only the language code reaches the .NET culture, so UK English becomes plain
                // "en" for formatting.
                CultureInfo.DefaultThreadCurrentCulture = new CultureInfo(mLocale.Language, true);
            }
        }

        public override void OnConfigurationChanged(Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);
            // Nothing is reapplied until ChangeLanguage has chosen a locale.
            if (mLocale != null)
            {
                Locale.Default = mLocale;

                // A copy of newConfig is changed and applied, so the app's chosen locale overrides
                // the one the system just reported.
                Configuration configuration = new Configuration(newConfig);

                if ((int)Build.VERSION.SdkInt >= 17)
                {
                    configuration.SetLocale(mLocale);
                }
                else
                {
                    configuration.Locale = mLocale;
                }

                Instance.Resources.UpdateConfiguration(configuration, Instance.Resources.DisplayMetrics);
            }
        }

        public static ISharedPreferences GetPreferences(Context context)
        {
            // Opens the preferences file named by the pref_name string resource, in private mode.
            return context.GetSharedPreferences(context.GetString(Resource.String.pref_name), FileCreationMode.Private);
        }
    }
}
