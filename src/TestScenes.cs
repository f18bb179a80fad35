/*
 * Feeds SceneSelector, which builds one button per entry in the list's order, so reordering the
 * list reorders the menu.
 */
using System.Collections.Generic;

/// <summary>
/// List of all scenes selectable from the debug menu
/// </summary>
public static class TestScenes {
    /// <summary>
    /// Each key is a button label and each value is a scene asset path. SceneSelector uses only the
    /// path's file name without folder or extension, so two entries whose files share a name would
    /// load the same scene. The field is public, static and mutable, so any code can change the
    /// entries before the menu's Start reads them. Each path's file must still match a scene that
    /// loading by name can find.
    /// </summary>
    public static List<KeyValuePair<string, string>> SCENES = new List<KeyValuePair<string, string>>() {
        new KeyValuePair<string, string>("Cutscene 1-1", "Assets/Scenes/CutScenes/old/Cutscene1-1_Intro.unity"),
        new KeyValuePair<string, string>("Cutscene 1-2", "Assets/Scenes/CutScenes/old/Cutscene1-2_Intro.unity"),
        new KeyValuePair<string, string>("Cutscene 2 Cave", "Assets/Scenes/CutScenes/old/Cutscene2_Cave.unity"),
        new KeyValuePair<string, string>("Cutscene 3 Teleport", "Assets/Scenes/CutScenes/old/Cutscene3_Teleport.unity"),
        new KeyValuePair<string, string>("Cutscene 4 Wind", "Assets/Scenes/CutScenes/old/Cutscene4_Wind.unity"),
        new KeyValuePair<string, string>("Cutscene 5 Jellyfish", "Assets/Scenes/CutScenes/old/Cutscene5_Jellyfish.unity"),
        new KeyValuePair<string, string>("Cutscene 6 Snowman", "Assets/Scenes/CutScenes/old/Cutscene6_Snowman.unity"),
        new KeyValuePair<string, string>("Cutscene 7 Mountain", "Assets/Scenes/CutScenes/old/Cutscene7_Mountain.unity"),
        new KeyValuePair<string, string>("Cutscene 8 Bowling", "Assets/Scenes/CutScenes/old/Cutscene8_Bowling.unity"),
        new KeyValuePair<string, string>("Cutscene 9 Bow", "Assets/Scenes/CutScenes/old/Cutscene9_Bow.unity"),
        new KeyValuePair<string, string>("Cutscene 10 Basketball", "Assets/Scenes/CutScenes/old/Cutscene10_Basketball.unity"),
        new KeyValuePair<string, string>("Cutscene 11 Icecream", "Assets/Scenes/CutScenes/old/Cutscene11_Icecream.unity"),
        new KeyValuePair<string, string>("Main Character Animation", "Assets/Scenes/test/animationTestScene.unity"),
        new KeyValuePair<string, string>("Main Character Movement With Animation", "Assets/Scenes/test/movementWithAnimationTestScene.unity"),
        new KeyValuePair<string, string>("Animation Scrubbing test scene", "Assets/Scenes/test/animationScrubbingTestScene.unity"),
        new KeyValuePair<string, string>("Editor UI", "Assets/Scenes/test/editorUITestScene.unity"),
        new KeyValuePair<string, string>("Win Screen test scene", "Assets/Scenes/test/winScreenTest.unity"),
        new KeyValuePair<string, string>("Lose Screen test scene", "Assets/Scenes/test/loseScreenTest.unity"),
        new KeyValuePair<string, string>("Game", "Assets/Scenes/Game.unity"),
        new KeyValuePair<string, string>("LevelSelection", "Assets/Scenes/LevelSelection.unity"),
    };
}
