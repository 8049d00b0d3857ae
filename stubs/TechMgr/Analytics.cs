// Stand-in for the analytics service behind TechMgr.Analytics: no server here, so PostDataToServer
// appends what it would post to analytics.log under Application.persistentDataPath.
using System;
using System.IO;

namespace TechMgr
{
    public static class Analytics
    {
        public class AutoDb
        {
            public int highestStageOrderPassed;
        }

        public static AutoDb m_autoDb = new AutoDb();

        public static void PostDataToServer()
        {
            try
            {
                string dir = UnityEngine.Application.persistentDataPath;
                Directory.CreateDirectory(dir);
                File.AppendAllText(Path.Combine(dir, "analytics.log"),
                    $"{DateTime.Now:yyyy-MM-dd HH:mm:ss} highestStageOrderPassed={m_autoDb.highestStageOrderPassed}{Environment.NewLine}");
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("[analytics] not written: " + e.Message);
            }
        }
    }
}
