/*
 * Deletes every saved chant record from the local SQLite database as soon as this screen is
 * created and its layout is shown; the singer, counter and position tables are left as they are.
 */
using System.Json;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidSQLite;

namespace soundapp
{
    [Activity(Label = "Activity1delete")]
    public class Activity1delete : Activity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.Activity1delete);
            SqliteDB sqlite_db = new SqliteDB();
            sqlite_db.delete();
           
        }
    }


}
