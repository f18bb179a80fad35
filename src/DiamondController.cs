/*
 * Forwards 2D trigger entries to one handler set through subscribe. A second subscribe logs an
 * error but still replaces the earlier handler.
 */
using UnityEngine;

public class DiamondController : MonoBehaviour {
	public delegate void OnCollisionHandler(GameObject o);
	private OnCollisionHandler handler;

	public void subscribe(OnCollisionHandler h) {
		if(handler != null) {
			Debug.LogError("Only one subscription is allowed for this class");
		}
		handler = h;
	}

	void OnTriggerEnter2D(Collider2D other) {
		if(handler != null) {
			handler(other.gameObject);
		}
	}
}
