using UnityEngine;

/// <summary>
/// A screen holds at most one current dialog and passes updates and touches only to that dialog.
/// </summary>
public class UIScreen : MonoBehaviour
{
    protected UIDialog m_currentDialog;
    
    public static UIScreen Create(string name)
    {
        GameObject oNewObject = new GameObject(name);
        UIScreen oNewScreen = (UIScreen) oNewObject.AddComponent(typeof(UIScreen));

        return oNewScreen;
    }

    public virtual void Release()
    {
        ReleaseDialog();

        Destroy(this.gameObject);
    }
    /// <summary>
    /// Init the UI Screen.
    /// Each Screen can override this method.
    /// Here you can read resource values and display texts for your view.
    /// </summary>
    public virtual void Init()
    {
        m_currentDialog = null;
    }

    /// <summary>
    /// updateTouch is not used here and is left for subclasses.
    /// </summary>
    public virtual void UpdateTimed(int delta, bool updateTouch)
    {
        if(m_currentDialog != null)
        {
            m_currentDialog.UpdateTimed(delta);
        }
    }

    public virtual void IncomingTouchEvent(TouchEvent touchEvent, Vector2 position, Vector2 lastPosition)
    {
        if(m_currentDialog != null)
        {
            m_currentDialog.IncomingTouchEvent(touchEvent, position, lastPosition);
        }
    }

    /// <summary>
    /// The reference is set to null so that later updates and touches skip the destroyed dialog.
    /// </summary>
    public void ReleaseDialog()
    {
        if(m_currentDialog != null)
        {
            m_currentDialog.Release();
            m_currentDialog = null;
        }
    }
}
