/*
 * At Start, creates the tutorial prefab under the Canvas child and stretches it to fill that
 * canvas. TutorialFinished destroys it.
 */
using UnityEngine;

public class EndlessCarTutorial : MonoBehaviour {

    public GameObject tutorialPrefab;
    private GameObject tutorial;

	// Use this for initialization
	void Start () 
    {
        tutorial = Instantiate(tutorialPrefab, Vector3.zero, Quaternion.identity);
        tutorial.transform.SetParent(transform.Find("Canvas"));
        RectTransform rt = tutorial.GetComponent<RectTransform>();
        // Anchors at 0 and 1 with zero offsets make the rect match its parent's size exactly.
        rt.anchorMin = Vector2.zero;
        rt.anchorMax = Vector2.one;

        rt.offsetMax = Vector2.zero;
        rt.offsetMin = Vector2.zero;
        // Position and scale are reset after parenting so that the canvas's own transform does not
        // shift or scale the tutorial.
        tutorial.transform.localPosition = Vector3.zero;
        tutorial.transform.localScale = Vector3.one;
	}
    
    public void TutorialFinished()
    {
        Destroy(tutorial);
    }
}
