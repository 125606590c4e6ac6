using System;
using System.IO;
using System.Linq;
using Android;
using Android.Views;
using Android.Widget;
using Android.OS;
using Android.App;
namespace signals
{
    class FileAccessHelper
    {
        /// <summary>
        /// Returns the path in the personal folder and copies the bundled database asset there on
        /// first use, so later calls open the existing file.
        /// </summary>
        public static string GetLocalFilePath(string filename)
        {
            string path = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), filename);
            CopyDatabaseIfNotExists(path);
            return path;
        }

        private static void CopyDatabaseIfNotExists(string dbPath)
        {
            if (File.Exists(dbPath))
                return;
            // read all bytes from the database file added as assets 
            using (BinaryReader br = new BinaryReader(Application.Context.Assets.Open("zawamel.db3")))
            {
                // create a binary writer on the destination 
                // this is where we will write the database 
                using (BinaryWriter bw = new BinaryWriter(new FileStream(dbPath, FileMode.Create)))
                {
                    byte[] buffer = new byte[2048]; // make a buffer for the file 
                    int length = 0;
                    // Read returns 0 only at end of stream, and the last chunk may be shorter than
                    // the buffer, so only length bytes are written.
                    while ((length = br.Read(buffer, 0, buffer.Length)) > 0) // fill the file 
                        bw.Write(buffer, 0, length);
                }
            }
        }

    }
}
