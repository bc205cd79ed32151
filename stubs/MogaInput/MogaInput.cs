// Stand-in for the MOGA controller plug-in (MogaInput, MOGA_CONTROLLER_VER): no controller is ever connected.
using UnityEngine;

public enum MOGA_CONTROLLER_VER
{
    MOGA_HARDWARE_NONE = 0,
    MOGA_HARDWARE_PowerA = 1,
    MOGA_HARDWARE_PRO = 2
}

public static class MogaInput
{
    public static class ControllerState
    {
        public const int Disconnected = 0;
        public const int Connected = 1;
    }

    public static class ReleaseVersion
    {
        public const int Version_100 = (int)MOGA_CONTROLLER_VER.MOGA_HARDWARE_PowerA;
        public const int Version_163 = (int)MOGA_CONTROLLER_VER.MOGA_HARDWARE_PRO;
    }

    // With no controller there is nothing to map a key or an axis to.
    public static void RegisterInputKey(KeyCode key, int mogaKeyCode) { }
    public static void RegisterInputAxis(string axis, int mogaAxis) { }

    public static bool GetKeyDown(KeyCode key) { return false; }
    public static bool GetKeyUp(KeyCode key) { return false; }
    public static float GetAxis(string axis) { return 0f; }

    public static int GetControllerState() { return ControllerState.Disconnected; }
    public static int GetControllerSupportedVersion() { return (int)MOGA_CONTROLLER_VER.MOGA_HARDWARE_NONE; }
}
