/*
 * A data-only asset with no behaviour; any language font left unassigned stays null.
 */
using UnityEngine;

[CreateAssetMenu]
public class LanguageSpecificFonts : ScriptableObject
{
    public Font Russian;
    public Font ChineseTraditional;
    public Font Korean;
    public Font Portuguese;
    public Font Japanese;
}
