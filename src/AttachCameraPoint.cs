using UnityEngine;

/// <summary>
/// Keeps a world object, drawn by the effects camera, over a point of the UI drawn by the UI camera.
/// </summary>
public class AttachCameraPoint : MonoBehaviour
{
    private Transform uiAnchor;
    private Camera cameraUI;
    private Camera cameraFX;

    public void Initialize(Transform uiAnchor, Camera cameraUI, Camera cameraFX)
    {
        this.uiAnchor = uiAnchor;
        this.cameraUI = cameraUI;
        this.cameraFX = cameraFX;
        follow();
    }

    void LateUpdate()
    {
        follow();
    }

    void follow()
    {
        if (uiAnchor == null || cameraUI == null || cameraFX == null)
            return;

        // The object keeps its depth in front of the effects camera.
        Vector3 screenPos = cameraUI.WorldToScreenPoint(uiAnchor.position);
        screenPos.z = transform.position.z - cameraFX.transform.position.z;
        transform.position = cameraFX.ScreenToWorldPoint(screenPos);
    }
}
