/*
 * Spins the object about its local Z axis at speed degrees per second, independent of frame rate.
 */
using UnityEngine;

public class RotateAroundZAtSpeed : MonoBehaviour
{
    public float speed;

    void Update()
    {
        this.transform.localEulerAngles += new Vector3(0f, 0f, 1.0f) * this.speed * Time.deltaTime;
    }
}
