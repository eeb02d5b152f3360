/*
 * Keeps the player's settings and login data in one lazily loaded object, stored with
 * BinaryFormatter in a file under Application.persistentDataPath. The instance property loads the
 * file on first access and falls back to defaults when the file is missing or cannot be read;
 * Commit writes the current shared instance back over the file. Reset deletes the file and drops
 * the cached object, so the next access starts fresh.
 */
using UnityEngine;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using Com.SelteTro.Loaded8s;

[System.Serializable]
public class PersistentData
{
    //holds only the nesseceary data to get accurate values from server and display to client

    private const string filePath = "/Stored Data.l8";

    public bool firstRun = true;
    public string loginToken;
    public string username, password;
    public bool facebookLogin;//whether the password gotten from the facebook login or not
    public City city;
    public bool sound = true, music = true;
    public LoginType loginType;
    public int brightness = 5;
    public int gamesInRow = 0;
    public string language;

    static PersistentData _instance;

    public static PersistentData instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = LoadData();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Private so that instances come only from LoadData.
    /// </summary>
    private PersistentData()
    {

    }

    private static PersistentData LoadData()
    {
        var path = Application.persistentDataPath + filePath;
        // Any read failure, including a type rejected by SaveDataBinder, is logged and replaced
        // with defaults, so a broken file does not stop startup; the bad file stays until the next
        // save overwrites it.
        if (File.Exists(path))
        {
            PersistentData newData = null;
            try
            {
                var bf = new BinaryFormatter();
                bf.Binder = new SaveDataBinder();
                using (var file = File.Open(path, FileMode.Open))
                {
                    newData = (PersistentData)bf.Deserialize(file);
                }
                Debug.Log("PersistentData:\n" + newData);
            }
            catch (System.Exception ex)
            {
                Debug.LogException(ex);
                newData = new PersistentData();
            }
            return newData;
        }
        else
        {
            var newData = new PersistentData();
            Debug.Log("PersistentData:\n" + newData);
            return newData;
        }
    }

    /// <summary>
    /// Writes the static instance, not the object Commit was called on; FileMode.Create truncates
    /// the old file, and errors are only logged, so callers cannot tell that a save failed.
    /// </summary>
    private static void SaveData()
    {
        if (_instance != null)
        {
            try
            {
                var bf = new BinaryFormatter();
                using (var file = File.Open(Application.persistentDataPath + filePath, FileMode.Create))
                {
                    bf.Serialize(file, _instance);
                }
            }
            catch (System.Exception e)
            {
                Debug.LogException(e);
            }
        }
        else
        {
            Debug.LogError("Attempting to save data even though the instance was not initialized");
        }
    }

    /// <summary>
    /// Leaves out loginToken, city, loginType and brightness.
    /// </summary>
    public override string ToString()
    {
        return string.Format("[PersistentData: firstRun:{0}, username:{1}, password:{2}, facebookLoging:{3}, sound:{4}, music:{5}, gamesInRow:{6}, "
         + "language:{7}",
            firstRun, username, string.IsNullOrEmpty(password) ? password : "***", facebookLogin, sound, music, gamesInRow, language);
    }

    public void Commit()
    {
        SaveData();
    }

    public void Reset()
    {
        var path = Application.persistentDataPath + filePath;
        File.Delete(path);
        // The next instance starts from the defaults, as with no file; the old one saves nothing.
        _instance = null;
    }

    /// <summary>
    /// Saved by underlying value, so reordering or inserting members changes the meaning of
    /// existing save files.
    /// </summary>
    public enum LoginType
    {
        STANDARD,
        FACEBOOK,
        GAMECENTER,
        GOOGLEPLUS,
        GUEST
    }

    //only lets the save file restore types of the game itself and of the core library, never delegates
    private sealed class SaveDataBinder : SerializationBinder
    {
        public override System.Type BindToType(string assemblyName, string typeName)
        {
            // The type is resolved from the names in the stream; an unknown name gives null and is
            // rejected like a forbidden one, and the thrown exception ends up in the catch in
            // LoadData.
            System.Type type = System.Type.GetType(typeName + ", " + assemblyName);
            if (type == null
                || typeof(System.Delegate).IsAssignableFrom(type)
                || type.FullName == "System.DelegateSerializationHolder"
                || (type.Assembly != typeof(PersistentData).Assembly && type.Assembly != typeof(object).Assembly))
            {
                throw new SerializationException("Type not allowed in saved data: " + typeName);
            }
            return type;
        }
    }
}
