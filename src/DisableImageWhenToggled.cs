/*
 * Hides the object's Image while its Toggle is on and shows it while off; this is set only when
 * the value changes.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Toggle))]
public class DisableImageWhenToggled : MonoBehaviour {

  private Toggle toggle;

  void Awake() {
    toggle = GetComponent<Toggle>();
    toggle.onValueChanged.AddListener(toggled);
  }

  private void toggled(bool isOn) {
    GetComponent<Image>().enabled = !isOn;
  }

}
