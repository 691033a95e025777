/*
 * Checks that DataManager saves and loads PlayerData with each serializer type, using a temporary
 * data folder per test that the constructor gives to EngineHost and Dispose deletes. A save
 * written before ApplicationQuit and an engine reset must load back whole. A missing or truncated
 * save must load as absent, with an error logged only when the data was present but broken.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Assets.Scripts.Core;
using Assets.Scripts.Themes;
using Assets.Scripts.Tools;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>The player's save through DataManager with each serializer, across engine restarts.</summary>
    public class DataTests : IDisposable
    {
        private const string FileName = "PlayerData";
        /// <summary>
        /// A new GUID per instance keeps each test's files apart, and xUnit creates one instance
        /// per test case, so Dispose removes only that case's folder.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "game-data-tests-" + Guid.NewGuid().ToString("N"));

        public DataTests()
        {
            EngineHost.DataFolder = folder;
            EngineHost.Reset(1);
        }

        public void Dispose()
        {
            if (Directory.Exists(folder))
                Directory.Delete(folder, true);
        }

        [Theory]
        [InlineData(DataManager.SerializerType.PlayerPrefs)]
        [InlineData(DataManager.SerializerType.Json)]
        [InlineData(DataManager.SerializerType.Binary)]
        public void SaveIsThereAfterRestart(DataManager.SerializerType type)
        {
            var saved = new PlayerData
            {
                selectedSkin = SkinType.Cow,
                unlockedSkins = new List<SkinType> { SkinType.Pig, SkinType.Cow },
                coinsCollected = 120,
                distanceRecord = 345.5f,
            };
            new DataManager(type).SaveToPersistentData(FileName, saved);
            EngineHost.ApplicationQuit(); // PlayerPrefs reach the data folder at quit
            EngineHost.Reset(2);

            // A new DataManager of the same type reads what the first one wrote, and the skin list
            // must come back in its saved order, Pig then Cow.
            Assert.True(new DataManager(type).TryLoadFromPersistentData(FileName, out PlayerData loaded));
            Assert.Equal(120, loaded.coinsCollected);
            Assert.Equal(345.5f, loaded.distanceRecord);
            Assert.Equal(SkinType.Cow, loaded.selectedSkin);
            Assert.Equal(new[] { SkinType.Pig, SkinType.Cow }, loaded.unlockedSkins);
        }

        [Theory]
        [InlineData(DataManager.SerializerType.PlayerPrefs, false)]
        [InlineData(DataManager.SerializerType.PlayerPrefs, true)]
        [InlineData(DataManager.SerializerType.Json, false)]
        [InlineData(DataManager.SerializerType.Json, true)]
        [InlineData(DataManager.SerializerType.Binary, false)]
        [InlineData(DataManager.SerializerType.Binary, true)]
        public void MissingOrBrokenSaveLoadsAsAbsent(DataManager.SerializerType type, bool broken)
        {
            // The broken save is JSON cut off before its closing brace. For PlayerPrefs it goes
            // under the key FileName; otherwise it is a file of that name in the data folder,
            // which CreateDirectory makes first because nothing has been saved yet.
            if (broken && type == DataManager.SerializerType.PlayerPrefs)
                PlayerPrefs.SetString(FileName, "{ \"coinsCollected\": 1");
            else if (broken)
                File.WriteAllText(Path.Combine(Directory.CreateDirectory(folder).FullName, FileName), "{ \"coinsCollected\": 1");

            Assert.False(new DataManager(type).TryLoadFromPersistentData(FileName, out PlayerData loaded));
            Assert.Null(loaded);
            // With no save, no error may be logged; with a broken one, an error line must appear,
            // so the failed read is reported.
            Assert.Equal(broken, EngineHost.Log.Exists(line => line.StartsWith("ERROR: ")));
        }
    }
}
