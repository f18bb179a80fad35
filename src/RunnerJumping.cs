/*
 * Adds one upward force to the attached Rigidbody2D, but only when its vertical velocity is
 * exactly zero, which it treats as standing still.
 */
using UnityEngine;

public class RunnerJumping : MonoBehaviour
{
    public float JumpForce;


    public void Jump()
    {
        var vel = GetComponent<Rigidbody2D>().velocity;
        Debug.Log(vel.y);
        if (GetComponent<Rigidbody2D>().velocity.y == 0)
        {
            GetComponent<Rigidbody2D>().AddForce(new Vector2(0, JumpForce));
            Debug.Log("Jump ok");
        }
        else
        {
            Debug.Log("Can't jump mid-air");
        }
    }

}
