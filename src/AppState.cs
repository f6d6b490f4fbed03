/*
 * Keeps one lazily created shared instance whose static dictionary maps a combined "category.id"
 * key to a string. Every accessor builds that same key, so saves, reads and deletes all reach the
 * same entry.
 */
using System.Collections.Generic;

public class AppState {

    private static AppState instance;

    private static Dictionary<string, bool> flags;
    private static Dictionary<string, string> settings;

    /// <summary>
    /// Sets the static instance and creates an empty settings dictionary, so settings exist only
    /// after GetInstance has run.
    /// </summary>
    private AppState() {
        instance = this;
        Init();
    }

    public static AppState GetInstance() {
        if (instance == null) {
            instance = new AppState();
        }
        return instance;
    }

    private static void Init() {
        settings = new Dictionary<string, string>();
    }

    public void PutSetting(string category, string id, string value) {
        // Category "audio" and id "volume" give the key "audio.volume".
        string key = category + "." + id;
        if (settings.ContainsKey(key)) {
            settings[key] = value;
        } else {
            settings.Add(key, value);
        }
    }

    public string GetSetting(string category, string id) {
        string key = category + "." + id;
        if (settings.ContainsKey(key)) {
            return settings[key];
        }
        return string.Empty;
    }

    public string GetSettingOrUseDefault(string category, string id, string defaultValue) {
        string key = category + "." + id;
        if (settings.ContainsKey(key)) {
            return settings[key];
        }
        // A stored empty string is returned as is; the default is used only when the key is
        // absent.
        return defaultValue;
    }

    public void DeleteSetting(string category, string id) {
        string key = category + "." + id;
        if (settings.ContainsKey(key)) {
            settings.Remove(key);
        }
    }
}
