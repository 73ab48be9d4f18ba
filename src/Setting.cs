using SimpleJson;

/// <summary>
/// Sound and music switches, both on at first, saved to their own file whenever one changes.
/// </summary>
public class Setting : Singleton<Setting>
{
    private const string FILE_NAME = "setting.data";

    private bool m_soundEnabled = true;

    private bool m_musicEnabled = true;

    public bool SoundEnabled
    {
        get { return m_soundEnabled; }
        set
        {
            m_soundEnabled = value;
            Save();
        }
    }

    /// <summary>
    /// Turning music off stops it, and turning it on starts it.
    /// </summary>
    public bool MusicEnabled
    {
        get { return m_musicEnabled; }
        set
        {
            m_musicEnabled = value;
            Save();
            if (value)
            {
                SoundManager.Instance.playMusic();
            }
            else
            {
                SoundManager.Instance.stopMusic();
            }
        }
    }

    public void Load()
    {
        object json;
        SimpleJson.SimpleJson.TryDeserializeObject(FileUtils.ReadWritableTextFile(FILE_NAME), out json);
        m_soundEnabled = JsonBase.AsBool(JsonBase.ObjMember(json, "sound"), true);
        m_musicEnabled = JsonBase.AsBool(JsonBase.ObjMember(json, "music"), true);
    }

    private void Save()
    {
        JsonObject json = new JsonObject();
        json["sound"] = m_soundEnabled;
        json["music"] = m_musicEnabled;
        FileUtils.WriteTextFile(FILE_NAME, SimpleJson.SimpleJson.SerializeObject(json));
    }
}
