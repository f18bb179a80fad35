/*
 * Holds inspector references to one canvas layout's game area, level texts, star transforms and
 * button rects, so other code can reach them without knowing which layout is active.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


[RequireComponent(typeof(Canvas))]
public class GameCanvasData : MonoBehaviour {

    public RectTransform GameArea;
    public Text LevelTitleText;
    public Text LevelNameText;
    public Text DiamondCountText;
    public Text MoveCountText;
    public Text EnergyCountText;
    public List<Transform> StarsTransformsList;
    public RectTransform RestartButtonRect;
    public RectTransform EnergySourceRect;

}
