using UnityEngine;

/// <summary>
/// The LevelSelection scene's controller; callers inject KEY_ShowMainMenu to open the scene on its main menu.
/// </summary>
public class LevelSelectionMainMenuTransition : MonoBehaviour
{
    public static string KEY_ShowMainMenu = "ShowMainMenu";
}
