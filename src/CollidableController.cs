/*
 * Forwards each 2D trigger entry to OnCollision subscribers, with the other collider's GameObject.
 */
using UnityEngine;

public class CollidableController : MonoBehaviour {

	public event System.Action<GameObject> OnCollision;

	void OnTriggerEnter2D(Collider2D other) {
		if(OnCollision != null) {
			OnCollision(other.gameObject);
		}
	}
}
