/*
 * Pulls this object's local position back toward where it sat when enabled, using a damped spring.
 * Update integrates the spring only while SpringActive is true. LateUpdate always clamps the
 * object to within maxDistance of that point and stores the squared distance that getSqrDistance
 * returns.
 */
using UnityEngine;
using Garvetra.Unity.Extensions;

public class SimpleSpring : MonoBehaviour {

	private bool active = true;
	public bool SpringActive
	{
		set { active = value; }
		get { return active; }
	}

	private Vector2 target = Vector2.zero;

	public float maxDistance = 200f;
	private float sqrDistance;

	public float springK = 4f;		//spring constant
	public float dampingK = .5f;	//damping constant
	private Vector2 velocity = Vector2.zero;
	private Vector2 acceleration = Vector2.zero;

	void OnEnable()
	{
		target = transform.localPosition;
	}

	void OnDisable()
	{
		// Disabling snaps the object back to its rest point.
		transform.localPosition = target;
	}

	// Update is called once per frame
	void Update () 
	{
		if(SpringActive)
		{
			Vector2 position = transform.localPosition.vec2 ();
			Vector2 stretch = target - position;
			// Simplifies to stretch*springK minus velocity*dampingK; with springK 4, a point 10
			// units short of target at rest accelerates 40 units toward it.
			acceleration = - stretch*(- springK) - velocity*dampingK;
			velocity = velocity + acceleration*Time.deltaTime;
			transform.localPosition = (position + velocity*Time.deltaTime).vec3 ();
		}
	}

	void LateUpdate()
	{
		Vector2 dif = transform.localPosition.vec2 () - target;
		sqrDistance = dif.sqrMagnitude;

		// With maxDistance 200, a point 250 away is put back at 200 along the same direction.
		if( sqrDistance > maxDistance*maxDistance)
		{
			transform.localPosition = (target + dif.normalized*maxDistance).vec3 ();
		}
	}

	public float getSqrDistance ()
	{
		return sqrDistance;
	}
}
