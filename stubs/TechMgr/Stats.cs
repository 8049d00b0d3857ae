// Stand-in for the app-usage statistics behind TechMgr.Stats: app time since start (the engine's
// Time.realtimeSinceStartup) and that time accumulated over launches, kept in app_time.txt under
// Application.persistentDataPath.
using System;
using System.Globalization;
using System.IO;

namespace TechMgr
{
    public static class Stats
    {
        /// <summary>Seconds since the app started.</summary>
        public static float AppTimeInSeconds => UnityEngine.Time.realtimeSinceStartup;

        /// <summary>Seconds of app time over all launches, this one included.</summary>
        public static int AccumAppTimeInSeconds
        {
            get { Sync(); return (int)accum; }
        }

        static string file;    // the file of the current persistentDataPath
        static double accum;   // seconds over all launches, up to lastAppTime
        static float lastAppTime;

        static Stats()
        {
            AppDomain.CurrentDomain.ProcessExit += (_, _) => { try { Sync(); } catch { } };
        }

        static void Sync()
        {
            float now = AppTimeInSeconds;
            string path = Path.Combine(UnityEngine.Application.persistentDataPath, "app_time.txt");
            if (path != file)
            {
                // Earlier launches' total; this launch counts from its start on the first save place.
                lastAppTime = file == null ? 0f : now;
                file = path;
                accum = File.Exists(path) && double.TryParse(File.ReadAllText(path).Trim(),
                    NumberStyles.Float, CultureInfo.InvariantCulture, out double saved) ? saved : 0;
            }
            if (now < lastAppTime) lastAppTime = now; // the clock was restarted
            accum += now - lastAppTime;
            lastAppTime = now;
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllText(path, accum.ToString("0.###", CultureInfo.InvariantCulture));
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("[stats] app time not saved: " + e.Message);
            }
        }
    }
}
