/*
 * Runs game initialization in Awake, then lets L fade the assigned settings dialog in and P fade
 * it out.
 */
using UnityEngine;

public class SettingsDialogDummyController : MonoBehaviour
{
    public SettingsDialog S;

    private void Awake()
    {
        GameInitialize.Initialize();
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.L))
        {
            S.FadeIn();
        }
        if (Input.GetKeyDown(KeyCode.P))
        {
            S.FadeOut();
        }
    }
}
