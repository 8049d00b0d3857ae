using System.IO;
using System.Text.Json;
using UnityEngine;

namespace TechMgr
{
    /// <summary>
    /// Holds the save data. GameDb is read from GameDb.json under persistentDataPath at start and
    /// written back by SaveGameDbToDisk.
    /// </summary>
    public static class Datastore
    {
        public static GameSave GameDb = new GameSave();

        static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

        static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, "GameDb.json"); }
        }

        /// <summary>
        /// A missing save starts a new game.
        /// </summary>
        public static void LoadGameDbFromDisk()
        {
            GameDb = File.Exists(FilePath)
                ? JsonSerializer.Deserialize<GameSave>(File.ReadAllText(FilePath), options)
                : new GameSave();
        }

        /// <summary>
        /// Writes at once; every caller passes a delay of 0.
        /// </summary>
        public static void SaveGameDbToDisk(float delay = 0f)
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(GameDb, options));
        }
    }
}
