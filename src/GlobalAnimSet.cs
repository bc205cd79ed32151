/*
 * Maps alias names to animation names, read in Awake from the @alias and @name attributes of the
 * XML's globalanims animation nodes. Lookups pass unknown aliases through unchanged, and
 * SetAnimName can retarget an alias at runtime.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class GlobalAnimData {
    public string m_globalName;
    public string m_animName;
}

public class GlobalAnimSet : MonoBehaviour {
    public TextAsset m_xmlFile;
    private List<GlobalAnimData> m_animDataList = new List<GlobalAnimData>();

    private void Awake() {
        if (m_xmlFile != null) {
            XMLNode oXmlRoot = XMLParser.Parse(m_xmlFile.text);
            XMLNodeList oAnimList = oXmlRoot.GetNodeList("globalanims>0>animation");

            foreach (XMLNode _oAnimNode in oAnimList) {
                GlobalAnimData data = new GlobalAnimData();
                data.m_globalName = _oAnimNode.GetValue("@alias");
                data.m_animName = _oAnimNode.GetValue("@name");
                m_animDataList.Add(data);
            }
        }
    }

    /// <summary>
    /// The first entry with a matching alias wins; an alias with no entry returns itself, so "jump"
    /// with no mapping yields "jump".
    /// </summary>
    public string GetAnimName(string globalName) {
        foreach (GlobalAnimData data in m_animDataList) {
            if (data.m_globalName == globalName) {
                return data.m_animName;
            }
        }
        return globalName;
    }

    /// <summary>
    /// Every entry with this alias is updated; an unknown alias changes nothing and adds no entry.
    /// </summary>
    public void SetAnimName(string globalName, string animName) {
        foreach (GlobalAnimData data in m_animDataList) {
            if (data.m_globalName == globalName) {
                data.m_animName = animName;
            }
        }
    }
}
