/*
 * Checks that PersistentData keeps committed values in a save file and refuses a file holding a
 * type it does not own. Each test points Application.persistentDataPath at its own new temporary
 * folder and clears the private static singleton, so the next PersistentData.instance loads from
 * that folder. Dispose clears the singleton again, restores the path and deletes the folder.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using Com.SelteTro.Loaded8s;
using UnityEngine;
using Xunit;

public class PersistenceTests : IDisposable
{
    /// <summary>
    /// xUnit makes a new class instance for each test, so each test gets a fresh folder.
    /// </summary>
    readonly string folder = Path.Combine(Path.GetTempPath(), "persistence-" + Guid.NewGuid().ToString("N"));
    readonly string before = Application.persistentDataPath;

    string SaveFile { get { return Path.Combine(folder, "Stored Data.l8"); } }

    public PersistenceTests()
    {
        // The path is set before the singleton is cleared, so the first instance reads from the
        // empty folder.
        Application.persistentDataPath = folder;
        ForgetInstance();
    }

    public void Dispose()
    {
        ForgetInstance();
        Application.persistentDataPath = before;
        Directory.Delete(folder, true);
    }

    // As at a new start of the game: the next PersistentData.instance loads the file again.
    static void ForgetInstance()
    {
        typeof(PersistentData).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
    }

    [Fact]
    public void CommittedValuesAreReadBackByANewInstanceUntilReset()
    {
        PersistentData data = PersistentData.instance;
        Assert.True(data.firstRun);
        data.firstRun = false;
        data.username = "ann";
        data.city = City.Boston;
        data.loginType = PersistentData.LoginType.GUEST;
        data.Commit();
        ForgetInstance();

        PersistentData read = PersistentData.instance;
        // A different object shows that the values came back from the file, not from memory.
        Assert.NotSame(data, read);
        Assert.False(read.firstRun);
        Assert.Equal("ann", read.username);
        Assert.Equal(City.Boston, read.city);
        Assert.Equal(PersistentData.LoginType.GUEST, read.loginType);

        read.Reset();
        Assert.False(File.Exists(SaveFile));
        // A commit after the reset does not bring the old values back.
        read.Commit();
        ForgetInstance();
        Assert.True(PersistentData.instance.firstRun);
        Assert.Null(PersistentData.instance.username);
    }

    [Serializable]
    public class Foreign
    {
        /// <summary>
        /// Set only if deserialization gets as far as building a Foreign object.
        /// </summary>
        public static bool restored;

        [OnDeserialized]
        void Restored(StreamingContext context) { restored = true; }
    }

    [Fact]
    public void ASaveFileHoldingATypeFromElsewhereIsRefused()
    {
        using (FileStream file = File.Create(SaveFile))
            new BinaryFormatter().Serialize(file, new Foreign());
        Assert.True(PersistentData.instance.firstRun);
        Assert.False(Foreign.restored);
    }
}
