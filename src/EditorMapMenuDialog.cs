/*
 * Declares an empty dialog type whose behaviour comes entirely from DialogBase.
 */
using UnityEngine;

public class EditorMapMenuDialog : DialogBase {
}
