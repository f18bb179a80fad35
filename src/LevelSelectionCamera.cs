/*
 * Vertical scrolling of the level-selection map's main camera. A pan moves the camera by the given
 * world distance; when the pan ends the camera keeps gliding with the speed it had and slows down,
 * and a new press stops it. The camera stays between MinY and MaxY, the positions at which the
 * view touches the bottom and the top border (moved by the aspect-dependent offsets).
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class LevelSelectionCamera : MonoBehaviour
{
    public Transform TopBorder;
    public Transform BottomBorder;
    /// <summary>Fraction of the glide speed kept after one second.</summary>
    public float Deceleration = 0.05f;
    /// <summary>Below this speed (world units per second) the glide stops.</summary>
    public float MinSpeed = 0.05f;

    private Camera cameraMain;
    private float upOffset;
    private float downOffset;
    private float velocity;
    private bool gliding;

    void Awake()
    {
        cameraMain = GetComponent<Camera>();
    }

    /// <summary>Highest camera Y: the top of the view on the top border.</summary>
    public float MaxY
    {
        get { return TopBorder.position.y - cameraMain.orthographicSize + upOffset; }
    }

    /// <summary>Lowest camera Y: the bottom of the view on the bottom border.</summary>
    public float MinY
    {
        get { return BottomBorder.position.y + cameraMain.orthographicSize + downOffset; }
    }

    public void SetOffsets(float up, float down)
    {
        upOffset = up;
        downOffset = down;
    }

    /// <summary>0 at MinY .. 1 at MaxY.</summary>
    public float getPositionProgress()
    {
        float range = MaxY - MinY;
        if (range <= 0f)
        {
            return 0.5f;
        }
        return Mathf.Clamp01((transform.position.y - MinY) / range);
    }

    public void MoveBy(float deltaY)
    {
        gliding = false;
        setY(transform.position.y + deltaY);
        // The glide speed follows the recent drag speed, smoothed over a few frames.
        if (Time.deltaTime > 0f)
        {
            velocity = Mathf.Lerp(velocity, deltaY / Time.deltaTime, 0.5f);
        }
    }

    public void MoveComplete()
    {
        gliding = Mathf.Abs(velocity) > MinSpeed;
    }

    public void Pressed()
    {
        gliding = false;
        velocity = 0f;
    }

    void Update()
    {
        if (!gliding)
        {
            return;
        }

        float dt = Time.deltaTime;
        float y = transform.position.y + velocity * dt;
        velocity *= Mathf.Pow(Deceleration, dt);
        if (setY(y) || Mathf.Abs(velocity) < MinSpeed)
        {
            gliding = false;
            velocity = 0f;
        }
    }

    /// <summary>Moves to y held within MinY..MaxY; true when it was held at a border.</summary>
    private bool setY(float y)
    {
        float min = MinY;
        float max = Mathf.Max(min, MaxY);
        float held = Mathf.Clamp(y, min, max);
        Vector3 p = transform.position;
        transform.position = new Vector3(p.x, held, p.z);
        return held != y;
    }
}
