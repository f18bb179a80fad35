/*
 * Declares an empty dialog type whose behaviour comes entirely from DialogBase.
 */
using UnityEngine;

namespace InGameLevelEditor
{
    public class EditorMenuDialog : DialogBase
    {
    }
}
