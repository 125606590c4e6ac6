/*
 * Shows one value from a remote JSON list when the button is tapped. The click handler disables
 * the button and awaits FetchJsonAsync, which sends an HTTP GET and parses the response body into
 * a JsonValue. It then copies three fields of each element of the "result" array into a table of
 * strings and writes one cell into the text view. Any failure in fetching, parsing or indexing is
 * swallowed, and the button is enabled again in every case.
 */
using System;
using System.Json;
using System.Net;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace soundapp
{
    [Activity(Label = "Activityjson")]
    public class Activityjson : Activity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.Activityjson);
            Button btnjson = FindViewById<Button>(Resource.Id.button1);
            TextView text1 = FindViewById<TextView>(Resource.Id.textView3);

            // The handler is async, so each await resumes on the UI thread and the view updates
            // after it need no marshalling.
            btnjson.Click += async delegate
            {
                btnjson.Enabled = false;

                string url = "http://qualevo.comli.com/json1.php";
                try
                {
                    var json = await FetchJsonAsync(url);
                    int count = json["result"].Count;
                    // The table is sized from the array length, and each row holds the num, num1
                    // and num2 fields in columns 0 to 2.
                    string[,] rows = new string[count, 3];
                    JsonValue result = json["result"];

                    for (int i = 0; i < count; i++)
                    {


                        rows[i, 0] = result[i]["num"].ToString();
                        rows[i, 1] = result[i]["num1"].ToString();
                        rows[i, 2] = result[i]["num2"].ToString();





                    }

                    // Only row 1, column 2 is shown, so a result with fewer than two elements
                    // throws here, and the label keeps its old text.
                    text1.Text = rows[1, 2];
                }
                catch { }
                btnjson.Enabled = true;
            };


        }
        /// <summary>
        /// JsonObject.Load reads the whole stream synchronously, so it runs on the thread pool to
        /// keep the UI thread free. The response and the stream stay open until the parse finishes,
        /// because the using blocks enclose the await.
        /// </summary>
        async Task<JsonValue> FetchJsonAsync(string url)

        {
            // Create an HTTP web request using the URL:
            HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(new Uri(url));
            request.ContentType = "application/json";
            request.Method = "GET";
            // Send the request to the server and wait for the response:
            using (WebResponse response = await request.GetResponseAsync())
            {
                // Get a stream representation of the HTTP web response:
                using (System.IO.Stream stream = response.GetResponseStream())
                {
                    // Use this stream to build a JSON document object:
                    JsonValue jsonDoc = await Task.Run(() => JsonObject.Load(stream));
                    // Return the JSON document:
                    return jsonDoc;
                }
            }
        }


    }
}
