/*
 * Wraps a SQLite file in the personal folder that holds singers, chants, a download counter,
 * pending row positions and notified chant numbers. The constructor creates the five tables and
 * seeds the counter only when the file does not exist yet, and each method opens its own
 * connection on that path. The counter lives in the row with id 1, which Insert(0) creates on a
 * fresh file and update overwrites. Lookups return the matching numbers joined together, and an
 * empty string means no match.
 */
using System;
using System.Linq;
using System.IO;
using SQLite;

namespace AndroidSQLite
{
    class SqliteDB
    {
        /// <summary>
        /// Every instance points at the same file, so the data is shared across instances and
        /// activities.
        /// </summary>
        string dbPath = System.IO.Path.Combine(
               System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "zawmil.db3");
        [Table("tablesingers")]
        public class tablesingers
        {
            [PrimaryKey, AutoIncrement, Column("id")]
            public int Id { get; set; }
            public int singernum { get; set; }
            [MaxLength(200)]
            public string singername { get; set; }
            [MaxLength(200)]
            public string singerimage { get; set; }
            [MaxLength(200)]
            public string singeremail { get; set; }
            [MaxLength(200)]
            public string singermobile { get; set; }
            [MaxLength(200)]
            public string singerorder { get; set; }
            
        }
        [Table("tablechant")]
        public class tablechant
        {
            [PrimaryKey, AutoIncrement, Column("id")]
            public int Id { get; set; }
            public int chantnum { get; set; }
            [MaxLength(200)]
            public string chantname { get; set; }
            [MaxLength(200)]
            public string chantimage { get; set; }
            [MaxLength(200)]
            public string chanturl { get; set; }
            [MaxLength(200)]
            public string chanttime { get; set; }
            [MaxLength(200)]
            public string chantorder { get; set; }
            public int singernum { get; set; }
        }
        /// <summary>
        /// Holds the download counter; update writes only the row with id 1.
        /// </summary>
        [Table("counddownload")]
        public class counddownload
        {
            [PrimaryKey, AutoIncrement, Column("id")]
            public int Id { get; set; }
            public int coundd { get; set; }
           
        }
        /// <summary>
        /// One row per started download, storing the list position of that download's row.
        /// </summary>
        [Table("postiondownload")]
        public class postiondownload
        {
            [PrimaryKey, AutoIncrement, Column("id")]
            public int Id { get; set; }
            public int numpostion { get; set; }

        }
        [Table("notificationtable")]
        public class notificationtable
        {
            [PrimaryKey, AutoIncrement, Column("id")]
            public int ID { get; set; }
            public int chantnum { get; set; }

        }

   
        public SqliteDB()
        {
            // Tables are created only when the file is missing, so an existing file is used as it
            // is.
            if (!File.Exists(dbPath))
            {
                var db = new SQLiteConnection(dbPath);
                db.CreateTable<counddownload>();
                db.CreateTable<tablechant>();
                db.CreateTable<postiondownload>();
                db.CreateTable<tablesingers>();
                db.CreateTable<notificationtable>();
                // On a fresh table the first auto-increment id is 1, which is the row update
                // targets.
                Insert(0);

            }

        }

        //insert
        public void InsertToChant(int numchant, string namechant,  string imagechant, string urlchant, string timechant, string chantorder,int singernum)
        {
            // Any exception is swallowed, so a failed insert is silent to the caller.
            try {
                var db = new SQLiteConnection(dbPath);
                db.Insert(new tablechant() { chantnum=numchant,chantname =namechant,chantimage=imagechant,chanturl=urlchant, chanttime=timechant,singernum=singernum
                ,chantorder=chantorder});
            }
            catch { }
        }
        public string[,] getallchantforsinger(int singernum)
        {
            // The array has a fixed 1000 rows: unused rows stay null, and more than 1000 chants
            // overflow it. The columns are number, name, image, time, url and singer number.
            string[,] rows = new string[1000, 6];
            var db = new SQLiteConnection(dbPath);
             int ii = 0;
            // Sorted by chantorder read as an integer, highest first.
            var selectall = db.Query<tablechant>("select * from tablechant WHERE singernum = ? ORDER BY cast(chantorder as int) DESC",singernum);
            foreach (var s in selectall)
            {
                rows[ii, 0] = s.chantnum.ToString();
                rows[ii, 1] = s.chantname.ToString();
                rows[ii, 2] = s.chantimage.ToString();
                rows[ii, 3] = s.chanttime.ToString();
                rows[ii, 4] = s.chanturl.ToString();
                rows[ii, 5] = s.singernum.ToString();

                ii++;
            }

            return rows;


        }
        /// <summary>
        /// Joins the chantnum of every match, so no match gives "" and two rows for chant 12 give
        /// "1212". Callers only test for the empty string.
        /// </summary>
        public string selectchant(int chantnum)
        {
            string n = "";
            var db = new SQLiteConnection(dbPath);
            var selected = db.Query<tablechant>("SELECT * FROM tablechant WHERE chantnum = ?", chantnum);
            foreach (var s in selected)
            {
                n = n + s.chantnum;
            }
            return n;

        }
        //insertsinger
        public void InsertToSinger(int singernum, string singername, string singerimage, string singeremail, string singermobile , string singerorder)
        {
            try
            {
                var db = new SQLiteConnection(dbPath);
                db.Insert(new tablesingers()
                {
                    singernum = singernum,
                    singername = singername,
                    singerimage = singerimage,
                    singeremail = singeremail,
                    singermobile = singermobile,
                    singerorder = singerorder
                   
                    
                });
            }
            catch { }
        }
     
        /// <summary>
        /// Same rule as selectchant: "" means the singer number is not stored.
        /// </summary>
        public string selectsinger(int singernum)
        {
            string n = "";
            var db = new SQLiteConnection(dbPath);
            var selected = db.Query<tablesingers>("SELECT * FROM tablesingers WHERE singernum = ?", singernum);
            foreach (var s in selected)
            {
                n = n + s.singernum;
            }
            return n;

        }

        public string[,] getallsinger()
        {
            string[,] rows = new string[1000, 6];
            var db = new SQLiteConnection(dbPath);
            int ii = 0;
            // Sorted by singerorder read as an integer, lowest first, into a fixed table of 1000
            // rows.
            var selectall = db.Query<tablesingers>("select * from tablesingers ORDER BY cast(singerorder as int)");
            foreach (var s in selectall)
            {
                rows[ii, 0] = s.singernum.ToString();
                rows[ii, 1] = s.singername.ToString();
                rows[ii, 2] = s.singerimage.ToString();
                rows[ii, 3] = s.singeremail.ToString();
                rows[ii, 4] = s.singermobile.ToString();
                rows[ii, 5] = s.singerorder.ToString();
               
                ii++;
            }

            return rows;


        }

        /// <summary>
        /// Sized by a separate count query, then filled with the positions in descending order.
        /// </summary>
        public int[] getallposition()
        {
            int[] positions = new int[countposition()];
            var db = new SQLiteConnection(dbPath);
            int ii = 0;
            var selectall = db.Query<postiondownload>("select * from postiondownload ORDER BY numpostion DESC");
            foreach (var s in selectall)
            {
                positions[ii] = s.numpostion;

                ii++;
            }

            return positions;


        }
        /// <summary>
        /// Counts the position rows by reading them all.
        /// </summary>
        public int countposition()
        {
           
            var db = new SQLiteConnection(dbPath);
            int count = 0;
            var selectall = db.Query<postiondownload>("select * from postiondownload ORDER BY numpostion DESC");
            foreach (var s in selectall)
            {
          
                count++;
            }

            return count;


        }
        //get countdownload 

        public int getcountdownload()
        {
           // Returns the coundd of the last row read, or 0 when the table is empty.
           int countall=0;
            var db = new SQLiteConnection(dbPath);
            var selectall = db.Query<counddownload>("select * from counddownload");
            foreach (var s in selectall)
            {
                countall = s.coundd;
            }

            return countall;


        }
        /// <summary>
        /// Adds a new counter row. The constructor uses it once to create the row with id 1.
        /// </summary>
        public void Insert(int count)
        {
            var db = new SQLiteConnection(dbPath);
            db.Insert(new counddownload { coundd = count });
        }
        //insert postion
        public void Insertposition(int position)
        {
            var db = new SQLiteConnection(dbPath);
            db.Insert(new postiondownload { numpostion = position });
        }
       
        /// <summary>
        /// Writes count into the row with id 1 by primary key. Other rows are not touched, and
        /// nothing is written if that row is absent.
        /// </summary>
        public void update(int count)
        {
            var db = new SQLiteConnection(dbPath);

            counddownload row = new counddownload();
            row.coundd = count;
            row.Id = 1;
            db.Update(row);

        }
        /// <summary>
        /// Removes every chant row only; singers, counter, positions and notifications remain.
        /// </summary>
        public void delete()
        {

            var db = new SQLiteConnection(dbPath);
            db.DeleteAll<tablechant>();
             
        }
        public void deleteallposition()
        {

            var db = new SQLiteConnection(dbPath);
            db.DeleteAll<postiondownload>();

        }



        // noification

        public string selectchantthatsendnotification(int chantnum)
        {
            string n = "";
            var db = new SQLiteConnection(dbPath);
            // Reads rows of notificationtable into tablechant objects and joins their chantnum,
            // with the same empty-means-absent rule.
            var selected = db.Query<tablechant>("SELECT * FROM notificationtable WHERE chantnum = ?", chantnum);
            foreach (var s in selected)
            {
                n = n + s.chantnum;
            }
            return n;

        }
        public void Inserttonotificationtable(int chantnum)
        {
            var db = new SQLiteConnection(dbPath);
            // Records a chant number with no check for an existing row.
            db.Insert(new notificationtable() { chantnum = chantnum });
        }

    }
}
