/*
 * Keeps a vertical strip of left and right background rows around a moving camera by recycling two
 * pools of 20 prebuilt objects. LateUpdate places row pairs upward in steps of yDiff until they
 * reach yMax above the camera. It then returns active rows lying more than yMin below the camera
 * to the pool that matches their x. Reset returns every active row to its pool and makes the next
 * LateUpdate start again at the camera's height.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

public class MiniGameBackgroundInstantiator : MonoBehaviour {

	public GameObject BackgroundPrefabLeft;
	public GameObject BackgroundPrefabRight;

	public Transform cameraTransform;

	private float yDiff = 8.0f;//This whole thing only works if yDiff equals the height of the background GameObjects -> sprite

	/// <summary>
	/// The y of the highest row placed so far; null means the next row is placed at the camera's
	/// height.
	/// </summary>
	private float? lastInstantiateCameraY = null;

	public float yMax = 50.0f;
	public float yMin = -10.0f;

	public float xLeft = -10.68f;
	public float xRight = -11.08f;

	private List<GameObject> backgroundLeftPool = new List<GameObject>(20);
	private List<GameObject> backgroundRightPool = new List<GameObject>(20);

	void Start()
	{
		// Capacity is 20 here, so each pool starts with 20 inactive rows parented to this object.
		for (int i = 0; i < this.backgroundLeftPool.Capacity; i++)
		{
			GameObject bg = GameObject.Instantiate(this.BackgroundPrefabLeft);
			bg.transform.SetParent(transform, false);

			bg.SetActive(false);

			this.backgroundLeftPool.Add(bg);
		}

		for (int i = 0; i < this.backgroundRightPool.Capacity; i++)
		{
			GameObject bg = GameObject.Instantiate(this.BackgroundPrefabRight);
			bg.transform.SetParent(transform, false);

			bg.SetActive(false);

			this.backgroundRightPool.Add(bg);
		}
	}

	public void Reset()
	{
		this.lastInstantiateCameraY = null;

		for (int i = transform.childCount - 1; i >= 0; i--)
		{
			Transform child = transform.GetChild(i);

			// Rows already in a pool stay there once.
			if (!child.gameObject.activeSelf)
				continue;

			child.gameObject.SetActive(false);

			// Left and right rows are told apart only by whether their x matches xLeft.
			if (Mathf.Approximately(child.position.x, this.xLeft))
			{
				this.backgroundLeftPool.Add(child.gameObject);
			}
			else
			{
				this.backgroundRightPool.Add(child.gameObject);
			}
		}
	}

	void LateUpdate()
	{
		// With the camera at 0, yMax 50 and yDiff 8, rows go at 0, 8, up to 48. The loop stops
		// there because the next step, 56, would exceed 50.
		while (!this.lastInstantiateCameraY.HasValue || this.cameraTransform.position.y + this.yMax > this.lastInstantiateCameraY.Value + this.yDiff)
		{
			float newBackgroundY = 0.0f;

			if (this.lastInstantiateCameraY.HasValue)
			{
                newBackgroundY = this.lastInstantiateCameraY.Value + this.yDiff;
            }
			else
			{
				newBackgroundY = this.cameraTransform.position.y;
			}

			this.lastInstantiateCameraY = newBackgroundY;

            // instantiate new ones
		    var newBackgroundLeft = backgroundLeftPool[backgroundLeftPool.Count - 1];
	        // Rows are taken from the end of each pool, so the most recently returned row is
	        // reused first.
	        var newBackgroundRight = backgroundRightPool[backgroundRightPool.Count - 1];
            backgroundLeftPool.RemoveAt(backgroundLeftPool.Count - 1);
            backgroundRightPool.RemoveAt(backgroundRightPool.Count - 1);

			newBackgroundLeft.SetActive(true);
			newBackgroundRight.SetActive(true);

			newBackgroundLeft.transform.position = new Vector3(this.xLeft, newBackgroundY, 0.0f);
			newBackgroundRight.transform.position = new Vector3(this.xRight, newBackgroundY, 0.0f);
		}

		// deactivate too old ones and return them to the pools
		for (int i = transform.childCount - 1; i >= 0; i--)
		{
			Transform child = transform.GetChild(i);

			// Rows in use more than yMin below the camera are recycled.
			if (child.gameObject.activeSelf && child.position.y < this.cameraTransform.position.y + yMin)
			{
				child.gameObject.SetActive(false);

				if (Mathf.Approximately(child.position.x, this.xLeft))
				{
					this.backgroundLeftPool.Add(child.gameObject);
				}
				else
				{
					this.backgroundRightPool.Add(child.gameObject);
				}
			}
		}
	}
}
