using System;
using System.Linq;
using System.IO;
using SQLite;

namespace AndroidSQLite
{
    class SqliteDB
    {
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
        [Table("counddownload")]
        public class counddownload
        {
            [PrimaryKey, AutoIncrement, Column("id")]
            public int Id { get; set; }
            public int coundd { get; set; }
           
        }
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
            if (!File.Exists(dbPath))
            {
                var db = new SQLiteConnection(dbPath);
                db.CreateTable<counddownload>();
                db.CreateTable<tablechant>();
                db.CreateTable<postiondownload>();
                db.CreateTable<tablesingers>();
                db.CreateTable<notificationtable>();
                Insert(0);

            }

        }

        //insert
        public void InsertToChant(int numchant, string namechant,  string imagechant, string urlchant, string timechant, string chantorder,int singernum)
        {
            try {
                var db = new SQLiteConnection(dbPath);
                db.Insert(new tablechant() { chantnum=numchant,chantname =namechant,chantimage=imagechant,chanturl=urlchant, chanttime=timechant,singernum=singernum
                ,chantorder=chantorder});
            }
            catch { }
        }
        public string[,] getallchantforsinger(int singerunm)
        {
            string[,] foo = new string[1000, 6];
            var db = new SQLiteConnection(dbPath);
             int ii = 0;
            var selectall = db.Query<tablechant>("select * from tablechant WHERE singernum = ? ORDER BY cast(chantorder as int) DESC",singerunm); ;
            foreach (var s in selectall)
            {
                foo[ii, 0] = s.chantnum.ToString();
                foo[ii, 1] = s.chantname.ToString();
                foo[ii, 2] = s.chantimage.ToString();
                foo[ii, 3] = s.chanttime.ToString();
                foo[ii, 4] = s.chanturl.ToString();
                foo[ii, 5] = s.singernum.ToString();

                ii++;
            }

            return foo;


        }
        public string selectchant(int chantnum)
        {
            string n = "";
            var db = new SQLiteConnection(dbPath);
            var selecteo = db.Query<tablechant>("SELECT * FROM tablechant WHERE chantnum = ?", chantnum);
            foreach (var s in selecteo)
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
     
        public string selectsinger(int singernum)
        {
            string n = "";
            var db = new SQLiteConnection(dbPath);
            var selecteo = db.Query<tablesingers>("SELECT * FROM tablesingers WHERE singernum = ?", singernum);
            foreach (var s in selecteo)
            {
                n = n + s.singernum;
            }
            return n;

        }

        public string[,] getallsinger()
        {
            string[,] foo = new string[1000, 6];
            var db = new SQLiteConnection(dbPath);
            int ii = 0;
            var selectall = db.Query<tablesingers>("select * from tablesingers ORDER BY cast(singerorder as int)"); ;
            foreach (var s in selectall)
            {
                foo[ii, 0] = s.singernum.ToString();
                foo[ii, 1] = s.singername.ToString();
                foo[ii, 2] = s.singerimage.ToString();
                foo[ii, 3] = s.singeremail.ToString();
                foo[ii, 4] = s.singermobile.ToString();
                foo[ii, 5] = s.singerorder.ToString();
               
                ii++;
            }

            return foo;


        }

        public int[] getallpostion()
        {
            int[] foo = new int[countpostion()];
            var db = new SQLiteConnection(dbPath);
            int ii = 0;
            var selectall = db.Query<postiondownload>("select * from postiondownload ORDER BY numpostion DESC"); ;
            foreach (var s in selectall)
            {
                foo[ii] = s.numpostion;

                ii++;
            }

            return foo;


        }
        public int countpostion()
        {
           
            var db = new SQLiteConnection(dbPath);
            int ii = 0;
            var selectall = db.Query<postiondownload>("select * from postiondownload ORDER BY numpostion DESC"); ;
            foreach (var s in selectall)
            {
          
                ii++;
            }

            return ii;


        }
        //get countdownload 

        public int getcountdownload()
        {
           int countall=0;
            var db = new SQLiteConnection(dbPath);
            int ii = 0;
            var selectall = db.Query<counddownload>("select * from counddownload"); ;
            foreach (var s in selectall)
            {
                countall = s.coundd;
                ii++;
            }

            return countall;


        }
        public void Insert(int countd)
        {
            var db = new SQLiteConnection(dbPath);
            db.Insert(new counddownload { coundd = countd });
        }
        //insert postion
        public void Insertpostion(int countd)
        {
            var db = new SQLiteConnection(dbPath);
            db.Insert(new postiondownload { numpostion = countd });
        }
       
        public void update(int id)
        {
            int idd = 1;
            var db = new SQLiteConnection(dbPath);

            counddownload Query1 = new counddownload();
            Query1.coundd = id;
            Query1.Id = idd;
            db.Update(Query1);

        }
        public void delete()
        {

            var db = new SQLiteConnection(dbPath);
            db.DeleteAll<tablechant>();
             
        }
        public void deleteallpostion()
        {

            var db = new SQLiteConnection(dbPath);
            db.DeleteAll<postiondownload>();

        }



        // noification

        public string selectchantthatsendnotifiaction(int chantnum)
        {
            string n = "";
            var db = new SQLiteConnection(dbPath);
            var selecteo = db.Query<tablechant>("SELECT * FROM notificationtable WHERE chantnum = ?", chantnum);
            foreach (var s in selecteo)
            {
                n = n + s.chantnum;
            }
            return n;

        }
        public void Inserttonotificationtable(int chantnum)
        {
            var db = new SQLiteConnection(dbPath);
            db.Insert(new notificationtable() { chantnum = chantnum });
        }

    }
}
