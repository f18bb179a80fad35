/*
 * Deactivates its whole game object as soon as it awakes.
 */
using UnityEngine;

public class DisableInBuilds : MonoBehaviour {

  void Awake() {
    gameObject.SetActive(false);
  }

}
