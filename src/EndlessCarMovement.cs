/*
 * Moves the player car up the track and across three lanes, and reports what it hits. Start
 * gathers the lane transforms under the scene object named Lanes, adds a PressGesture to the root
 * object and records the start position for ResetPlayerPos. A press on the right half of the
 * screen moves one lane right and a press on the left half one lane left, with a short x tween and
 * a squash effect. MovePlayer advances y only when the caller invokes it. Trigger contacts raise
 * OnObstacleCollision or, once per diamond, OnDiamondCollision.
 */
using DG.Tweening;

using Garvetra.Unity.Audio;

using TouchScript.Gestures;

using UnityEngine;

using Debug = UnityEngine.Debug;

public class EndlessCarMovement : MonoBehaviour 
{
    public delegate void OnObstacleCollisionHandler();
    public OnObstacleCollisionHandler OnObstacleCollision;

    public delegate void OnDiamondCollisionHandler(GameObject diamond);
    public OnDiamondCollisionHandler OnDiamondCollision;

	public delegate void OnLaneChangeHandler();
	public OnLaneChangeHandler OnLaneChange;
    
    public AudioUnit Audio_LaneChange;
    private PressGesture _pressGesture;
    /// <summary>
    /// Start fills these three slots from the Lanes children in child order.
    /// </summary>
    private Transform[] _lanes = new Transform[3];
    /// <summary>
    /// The car starts in the middle lane.
    /// </summary>
    private int _currentLane = 1;
	private bool _inputEnabled = true;
	private Tweener _tweener;
    
	private void Start() 
	{
		var lanesRoot = GameObject.Find("Lanes").transform;
		for (int i = 0; i < lanesRoot.childCount; ++i)
		{
			_lanes[i] = lanesRoot.GetChild(i);
		}

		_pressGesture = transform.root.gameObject.AddComponent<PressGesture>();
        _pressGesture.Pressed += _pressGesture_pressed;
        playerInitPos = transform.position;
    }

    private void _pressGesture_pressed(object sender, System.EventArgs e)
    {
		if (_inputEnabled == false)
			return;

		int oldLane = _currentLane;
		// The normalized x runs from 0 to 1, so values above 0.5 are on the right half of the
		// screen.
		if (_pressGesture.NormalizedScreenPosition.x > .5f)
			_currentLane++;
		else
			_currentLane--;
    
        // At an edge the step is undone. For example, lane 2 plus a right press gives 3, which is
        // clamped back to 2, so no tween or event follows.
        _currentLane = Mathf.Clamp(_currentLane, 0, 2);

        if (_currentLane != oldLane) 
        {
            ChangeLane(_currentLane);
        }
    }

    private void ChangeLane(int curr)
    {
		// The tween is kept so that an obstacle hit can pause the sideways motion.
		_tweener = transform.DOLocalMoveX(_lanes[curr].position.x, .1f).SetRecyclable(true);
		
		// The car shrinks to half size over 0.05 s, then the delayed tween restores it over the
		// next 0.05 s, matching the 0.1 s lane move.
		transform.DOScale(new Vector3(.5f,.5f,.5f), .05f).SetEase(Ease.InOutQuad).SetRecyclable(true);
		transform.DOScale(Vector3.one, .05f).SetEase(Ease.InOutBack).SetDelay(.05f).SetRecyclable(true);
		
				Audio_LaneChange.Play();

		if (OnLaneChange != null) OnLaneChange();
    }
    
    public void MovePlayer(float speed, float deltaTime)
    {
        // Moves speed × deltaTime units upward. Speed 5 over a 0.02 s frame moves 0.1.
        transform.position += (Vector3.up * deltaTime) * speed;
    }
    
	public void SetInput(bool isEnabled)
	{
		_inputEnabled = isEnabled;	
	}

    private Vector3 playerInitPos;
    public void ResetPlayerPos()
    {
        transform.position = playerInitPos;
    }
    
    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.gameObject.tag == "MinigameObstacle")
        {
            if (OnObstacleCollision  != null)
            {
				// The lane tween stops only when a handler is assigned, so with no handler the car
				// keeps sliding.
				if (_tweener != null)
					_tweener.Pause();
				_tweener = null;
                OnObstacleCollision();
            }
            else
            {
                Debug.LogWarning("Delegate not assigned");
            }
        }

        else if (other.tag == "MinigameDiamond")
        {
            if (OnDiamondCollision != null)
            {
                // Diamonds tagged this way must carry EndlessCarDiamond.
                EndlessCarDiamond diamond = other.GetComponent<EndlessCarDiamond>();
                // The pickedUp flag stops a second trigger contact from reporting the same diamond
                // twice.
                if (!diamond.pickedUp)
                {
                    diamond.pickedUp = true;
                    OnDiamondCollision(other.gameObject);
                }
            }
            else
            {
                Debug.LogWarning("Delegate not assigned");
            }
        }
    }

}
