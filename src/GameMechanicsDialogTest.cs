/*
 * Builds a dialog from the assigned prefab through the Edges factory at start, gives it the UI
 * camera, and then fades it in.
 */
using UnityEngine;

public class GameMechanicsDialogTest : MonoBehaviour
{
	public Transform DialogPrefab;
	public Camera CameraUI;

    void Start()
    {
		GameMechanicsDialogController_Edges.EdgesFactory factory = new GameMechanicsDialogController_Edges.EdgesFactory();
		GameMechanicsDialog Dialog = factory.Create(DialogPrefab);
		Dialog.SetCameras(CameraUI);
		Dialog.FadeIn();
	}
}
