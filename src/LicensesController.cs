/*
 * Builds the licenses screen by loading the "Licenses" text resource, splitting it into sections
 * and cloning the template Text once per section under the template's parent. The template is then
 * hidden and destroyed, so only the clones remain.
 */
using UnityEngine;
using UnityEngine.UI;

public class LicensesController : MonoBehaviour
{
    public Text licenseText;

    // Use this for initialization
    void Start()
    {
        string licenseFileContent = Resources.Load<TextAsset>("Licenses").text;
        // The separator is a run of eight semicolons, and empty entries are dropped, so separators
        // at the ends or doubled add no blank blocks.
        string[] licenseFileSplitted = licenseFileContent.Split(new string[] { ";;;;;;;;" }, System.StringSplitOptions.RemoveEmptyEntries);

        for (int i = 0; i < licenseFileSplitted.Length; i++)
        {
            var go = Instantiate(licenseText.gameObject);
                go.transform.SetParent(licenseText.transform.parent);
                // SetParent keeps world space, so scale and position are reset to match the layout
                // parent.
                go.transform.localScale = Vector3.one;
                go.transform.localPosition = Vector3.zero;
                go.gameObject.SetActive(true);

                var t = go.GetComponent<Text>();
                t.text = licenseFileSplitted[i];
        }

        // The template goes inactive before Destroy, because Destroy only takes effect at the end
        // of the frame.
        licenseText.gameObject.SetActive(false);
        Destroy(licenseText.gameObject);
    }

    public void UI_MainMenu()
    {
        SceneDataInjection.Set<bool>(LevelSelectionMainMenuTransition.KEY_ShowMainMenu, true);
        SceneTransition.LoadScene("LevelSelection", true);
    }
}
