// Stand-in for NGUI 2.x's layout and message helpers (UIGrid, UIDraggablePanel, UIButtonMessage, NGUITools).
using UnityEngine;

public class UIGrid : MonoBehaviour
{
    public int maxPerLine = 0;
    public float cellWidth = 200f;
    public float cellHeight = 200f;
    public bool hideInactive = true;

    // Places the children left to right, maxPerLine to a row (0 = one row), rows going down.
    public void Reposition()
    {
        int x = 0, y = 0;
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform t = transform.GetChild(i);
            if (hideInactive && !t.gameObject.activeSelf) continue;
            t.localPosition = new Vector3(cellWidth * x, -cellHeight * y, t.localPosition.z);
            if (++x >= maxPerLine && maxPerLine > 0) { x = 0; ++y; }
        }
    }
}

public class UIDraggablePanel : MonoBehaviour
{
    Vector3 mStart;
    bool mStartSet;

    void Start() { Remember(); }

    void Remember()
    {
        if (mStartSet) return;
        mStart = transform.localPosition;
        mStartSet = true;
    }

    public void MoveRelative(Vector3 relative)
    {
        Remember();
        transform.localPosition = transform.localPosition + relative;
    }

    public void ResetPosition()
    {
        Remember();
        transform.localPosition = mStart;
    }
}

public class UIButtonMessage : MonoBehaviour
{
    public GameObject target;
    public string functionName;

    void OnClick()
    {
        if (!enabled || string.IsNullOrEmpty(functionName)) return;
        GameObject t = target != null ? target : gameObject;
        t.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
    }
}

public static class NGUITools
{
    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        GameObject go = (GameObject)Object.Instantiate(prefab);
        if (go != null && parent != null)
        {
            Transform t = go.transform;
            // Unlike NGUI's AddChild, which also resets the child's local rotation and gives it
            // the parent's layer, this stub leaves both as the prefab had them.
            t.parent = parent.transform;
            t.localPosition = Vector3.zero;
            t.localScale = new Vector3(1, 1, 1);
        }
        return go;
    }
}
