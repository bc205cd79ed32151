// Stand-in for NGUI 2.x's Localization: Resources/<language> text assets of "key = value" lines.
using System.Collections.Generic;
using UnityEngine;

public class Localization : MonoBehaviour
{
    static Localization mInst;
    Dictionary<string, string> mDictionary = new Dictionary<string, string>();
    string mLanguage;

    public static Localization instance
    {
        get
        {
            if (mInst == null) mInst = new GameObject("_Localization").AddComponent<Localization>();
            return mInst;
        }
    }

    /// <summary>
    /// Unlike NGUI, whose Awake restores the language saved under the PlayerPrefs key "Language",
    /// this Awake only claims the instance; currentLanguage stays null until set.
    /// </summary>
    void Awake() { if (mInst == null) mInst = this; }

    public string currentLanguage
    {
        get { return mLanguage; }
        set
        {
            if (mLanguage == value) return;
            TextAsset asset = string.IsNullOrEmpty(value) ? null : Resources.Load(value, typeof(TextAsset)) as TextAsset;
            mDictionary.Clear();
            if (asset == null)
            {
                mLanguage = null;
                PlayerPrefs.DeleteKey("Language");
                Debug.LogWarning("Localization: no language file Resources/" + value);
                return;
            }
            mLanguage = value;
            PlayerPrefs.SetString("Language", value);
            foreach (string raw in asset.text.Split('\n'))
            {
                string line = raw.Trim();
                int eq = line.IndexOf('=');
                if (eq <= 0 || line.StartsWith("//")) continue;
                mDictionary[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim().Replace("\\n", "\n");
            }
        }
    }

    public string Get(string key)
    {
        string val;
        return key != null && mDictionary.TryGetValue(key, out val) ? val : key;
    }
}
