/*
 * Stores app settings as key/value pairs in one private Android SharedPreferences file, opened
 * once in the constructor. Each setter opens an editor, writes a single key and commits
 * synchronously. When it returns, the value is on disk and visible to the next getter. Missing
 * keys read as an empty string, 0 or false.
 */
using System;
using Xamarin.Forms;
using Android.Content;
using Android.Content.Res;
using Android.App;
using DorvaTia.Droid.DepSrvcImp;
using DorvaTia.Extras.DependencyServices;

[assembly: Dependency(typeof(LocalDataManager))]

namespace DorvaTia.Droid.DepSrvcImp
{
    public class LocalDataManager : ILocalStorageLM
    {
        private const string _fileName = "LanroZoLocalSettings";

        private ISharedPreferences _prefs;

        public LocalDataManager()
        {
            // Private mode keeps the file readable only by this app.
            _prefs = Android.App.Application.Context.GetSharedPreferences(_fileName, FileCreationMode.Private);
        }

        string get(string name)
        {
            return _prefs.GetString(name, String.Empty);
        }

        protected void set(string name, string value)
        {
            ISharedPreferencesEditor editor = _prefs.Edit();
            editor.PutString(name, value);
            // Commit writes before returning, unlike Apply.
            editor.Commit();
        }

        public int GetInt(string key)
        {
            return _prefs.GetInt(key, 0);
        }

        public void SetInt(string key, int val)
        {
            ISharedPreferencesEditor editor = _prefs.Edit();
            editor.PutInt(key, val);
            editor.Commit();
        }

        public string GetString(string key)
        {
            return _prefs.GetString(key, String.Empty);
        }

        public void SetString(string key, string val)
        {
            ISharedPreferencesEditor editor = _prefs.Edit();
            editor.PutString(key, val);
            editor.Commit();
        }

        public Boolean GetBool(string key)
        {
            // A key stored under another type makes Android's typed getter throw.
            return _prefs.GetBoolean(key, false);
        }

        public void SetBool(string key, Boolean val)
        {
            ISharedPreferencesEditor editor = _prefs.Edit();
            editor.PutBoolean(key, val);
            editor.Commit();
        }
    }
}
