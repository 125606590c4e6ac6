// Stand-in for the phone's player (Xamarin's Android.Media): reads a file or an http URL (through WebRequest,
// so the proxy applies), plays for the length the bytes last at 128 kbit/s, and raises Completion on the looper.
using System;
using System.IO;
using System.Net;
using Android.App;
using Android.Content;

namespace Android.Media
{
    public enum Stream { Music = 3 }
    public enum RingtoneType { Notification = 2 }

    public static class RingtoneManager
    {
        public static Net.Uri GetDefaultUri(RingtoneType type) => Net.Uri.Parse("content://settings/system/notification_sound");
    }

    public class MediaPlayer
    {
        public static MediaPlayer Current;
        string source;
        long length;
        int position, generation;
        DateTime startedAt;
        System.Threading.Timer end;
        public bool IsPlaying { get; private set; }
        public string Source => source;
        public event EventHandler Completion;

        public static MediaPlayer Create(Context context, Net.Uri uri)
        {
            try
            {
                var player = new MediaPlayer();
                player.SetDataSource(uri.ToString());
                player.Prepare();
                return player;
            }
            catch (IOException) { return null; }
        }

        public void SetAudioStreamType(Stream streamtype) { }

        public void SetDataSource(string path)
        {
            if (!path.StartsWith("http://") && !File.Exists(path)) throw new FileNotFoundException(path);
            source = path;
        }

        public void Prepare()
        {
            if (!source.StartsWith("http://")) { length = new FileInfo(source).Length; return; }
            try
            {
                using (var response = WebRequest.Create(source).GetResponse()) length = response.ContentLength;
            }
            catch (WebException e) { throw new IOException("Prepare failed.", e); }
        }

        /// <summary>
        /// The duration comes from the byte count at 16 bytes per millisecond rather than from
        /// decoding the audio, so a 1,600,000-byte file gives 100,000 ms.
        /// </summary>
        public int Duration => (int)(length / 16);

        public int CurrentPosition
        {
            get
            {
                lock (this) return IsPlaying ? Math.Min(Duration, position + (int)(DateTime.UtcNow - startedAt).TotalMilliseconds) : position;
            }
        }

        public void Start()
        {
            lock (this)
            {
                position = CurrentPosition;
                IsPlaying = true;
                startedAt = DateTime.UtcNow;
                Current = this;
                int at = ++generation;
                end = new System.Threading.Timer(_ => Host.Post(() => Ended(at)), null, Math.Max(0, Duration - position), System.Threading.Timeout.Infinite);
            }
        }

        void Ended(int at)
        {
            lock (this)
            {
                if (at != generation || !IsPlaying) return;
                IsPlaying = false;
                position = Duration;
            }
            Completion?.Invoke(this, EventArgs.Empty);
        }

        public void Pause() { lock (this) { position = CurrentPosition; IsPlaying = false; generation++; } }
        /// <summary>
        /// Stop only pauses here, so a later Start resumes from the same position, whereas Android
        /// needs Prepare again after Stop.
        /// </summary>
        public void Stop() => Pause();

        public void SeekTo(int msec)
        {
            lock (this)
            {
                bool playing = IsPlaying;
                Pause();
                position = Math.Min(msec, Duration);
                if (playing) Start();
            }
        }

        public void Reset() { Stop(); lock (this) { source = null; length = 0; position = 0; } }
        public void Release() => Reset();
    }
}
