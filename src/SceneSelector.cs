/*
 * Builds the debug scene menu from TestScenes: one cloned button per entry, labelled with the
 * entry's key.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.IO;

public class SceneSelector : MonoBehaviour {
    public RectTransform buttonContainer;
    public Transform levelSelectButton;

    private void Start()
    {
        foreach (KeyValuePair<string, string> kvp in TestScenes.SCENES)
        {
            Transform b = Transform.Instantiate(levelSelectButton);
            b.SetParent(buttonContainer);
            b.gameObject.GetComponentInChildren<Text>().text = kvp.Key;

            //update button callback
            string levelName = kvp.Value;
            // Scene loading takes a name, so the path is cut to its file name:
            // Assets/Scenes/Game.unity becomes Game. The variable is declared inside the loop, so
            // each handler keeps its own name.
            levelName = Path.GetFileNameWithoutExtension(levelName);
           
            b.gameObject.GetComponentInChildren<Button>().onClick.AddListener(
                () =>
                {
                    Application.LoadLevel(levelName);
                }
            );
        }
    }
}
