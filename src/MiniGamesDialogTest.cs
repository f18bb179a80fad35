using UnityEngine;

/// <summary>
/// Instantiates the mini-games dialog prefab and fades it in.
/// </summary>
public class MiniGamesDialogTest : MonoBehaviour
{
	public GameObject miniGameDialogPrefab;

	// Use this for initialization
	void Start()
	{
		var miniGamesObj = Instantiate(miniGameDialogPrefab);
		var miniGamesDialog = miniGamesObj.GetComponent<MinigamesDialog>();

		miniGamesDialog.FadeIn();
	}

	// Update is called once per frame
	void Update()
	{

	}
}
