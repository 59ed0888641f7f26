using UnityEngine;

/// <summary>
/// Automatic camera switching: while on, the camera follows whoever starts to talk.
/// </summary>
public class ZAutomation : MonoBehaviour
{
    bool autoswitching;

    public void Autoswitching(bool on)
    {
        autoswitching = on;
    }

    public void ResetAuto()
    {
        autoswitching = false;
    }
}
