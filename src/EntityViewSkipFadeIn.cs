/*
 * Marker component: EntityFadeIn skips sprites whose object carries it.
 */
using UnityEngine;

public class EntityViewSkipFadeIn : MonoBehaviour {
}
