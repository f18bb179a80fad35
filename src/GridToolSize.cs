/*
 * A scene component that supplies the grid's cell counts, 10 by 10 by default. GridTool locates it
 * with FindObjectOfType.
 */
using UnityEngine;

public class GridToolSize : MonoBehaviour
{
    public int GridWidth = 10, GridHeight = 10;
}
