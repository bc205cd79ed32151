// Stand-in for iTween's camera fade (CameraFadeAdd/To/Destroy), timed on the engine clock.
using UnityEngine;

public class iTweenCameraFade : MonoBehaviour
{
    public Texture2D texture;
    public float alpha;
    float m_from, m_to, m_duration, m_elapsed;
    bool m_running;

    public void FadeTo(float amount, float time)
    {
        m_from = alpha;
        m_to = amount;
        m_duration = time;
        m_elapsed = 0;
        m_running = true;
        if (time <= 0) Update();
    }

    void Update()
    {
        if (!m_running) return;
        m_elapsed += Time.deltaTime;
        float t = m_duration > 0 ? Mathf.Clamp01(m_elapsed / m_duration) : 1f;
        // Only alpha changes; iTween's real camera fade also draws the texture over the screen,
        // which this stub never does.
        alpha = m_from + (m_to - m_from) * t;
        if (t >= 1f) m_running = false;
    }
}

public class iTween
{
    static iTweenCameraFade s_fade;

    public static GameObject CameraFadeAdd(Texture2D texture)
    {
        if (s_fade == null) s_fade = new GameObject("iTween Camera Fade").AddComponent<iTweenCameraFade>();
        s_fade.texture = texture;
        return s_fade.gameObject;
    }

    public static void CameraFadeTo(float amount, float time)
    {
        if (s_fade != null) s_fade.FadeTo(amount, time);
    }

    public static void CameraFadeDestroy()
    {
        if (s_fade != null) Object.Destroy(s_fade.gameObject);
        s_fade = null;
    }
}
