/*
 * Runs the endless-runner mini-game. The world scrolls left under a player that only moves up and
 * down. Two ground segments leapfrog each other, and one reusable diamond set and three obstacles
 * are moved back to RightEdge each time a challenge starts. Touch presses and releases record jump
 * timestamps, and FixedUpdate turns them into an upward push with gravity switched off. Update
 * recycles clouds and ground and lays out the next challenge once the current one has scrolled
 * past. Collision callbacks wired in Start add diamond pickups to the score and difficulty, and
 * any obstacle hit ends the run through a death animation.
 */
using System;
using UnityEngine;
using Spine;
using TouchScript.Gestures;

namespace MiniGames
{
    public class EndlessRunnerGameController : MiniGameBase
    {
        public GameObject Player;
        public GameObject GroundOne;
        public GameObject GroundTwo;

        public GameObject Obstacle;
        public GameObject ObstacleTwo;
        public GameObject ObstacleAnim;

        public GameObject DiamondSet;
        public GameObject diamondL;
        public GameObject diamondT;
        public GameObject diamondR;

        public GameObject cloudNear;
        public GameObject cloudFar;

        public GameObject particles;


        /// <summary>
        /// Distance every scrolling object moves left per physics step, not per second. Clouds move
        /// at a half and a fifth of it.
        /// </summary>
        public float InitialSpeed;
        public float GroundLevel;
        public float GapWidth;
        public float Acceleration;
        public float JumpForce;

        /// <summary>
        /// Longest time in seconds the upward push can last while the touch is held.
        /// </summary>
        public float MaxJumpLength;
        /// <summary>
        /// Window in seconds during which a press made in mid-air stays buffered, so a jump still
        /// starts if the player lands within it.
        /// </summary>
        public float JumpPrefireTime;
        /// <summary>
        /// World x at which each new challenge's diamonds and obstacles are placed.
        /// </summary>
        public float RightEdge;

        private float _startTime;

        /// <summary>
        /// Timestamps in fixed time, where -1000 means unset and lies far enough in the past that
        /// every elapsed-time check against it fails. _jumpPrefire holds a buffered mid-air press
        /// and _jumpPrefireEnded holds its release; the gap between them sets how long the buffered
        /// jump lasts.
        /// </summary>
        private float _jumpStarted = -1000;
        private float _jumpPrefire = -1000;
        private float _jumpPrefireEnded = -1000;

        private float _segmentWidth;
        private PressGesture _pressGesture;
        private ReleaseGesture _releaseGesture;
        private bool _running;
        private int _collectedDiamonds;
        /// <summary>
        /// Local x of the right diamond at start. _spreadDiamonds scales from it, so a ratio of 1
        /// gives the original width.
        /// </summary>
        private float _initialSpread;
        private float _playerGravityScale;

        /// <summary>
        /// 0 is easy, 1 is medium and 2 is hard. _adjustDifficulty raises it, and it is read when
        /// the next challenge is placed.
        /// </summary>
        private int _difficulty = 0;
        /// <summary>
        /// Diamond count at which the current challenge is fully collected. -1 never matches,
        /// because the count starts at 0 and only grows.
        /// </summary>
        private int _perfection = -1;

        Vector3 diamondSInitial;
        Vector3 diamondLInitial;
        Vector3 diamondTInitial;
        Vector3 diamondRInitial;

        BoxCollider2D groundOneCol;
        BoxCollider2D groundTwoCol;


        // Use this for initialization
        private void Awake()
        {
            InitializeMiniGame();
            _startTime = Time.time;
            _running = true;
        }

        void Start()
        {
            // Both gestures sit on this object: the press starts or buffers a jump, and the
            // release cuts it short.
            _pressGesture = transform.gameObject.AddComponent<PressGesture>();
            _pressGesture.Pressed += _pressGesture_pressed;
            _releaseGesture = transform.gameObject.AddComponent<ReleaseGesture>();
            _releaseGesture.Released += _pressGesture_released;
            groundOneCol = (BoxCollider2D)GroundOne.GetComponentInChildren(typeof(BoxCollider2D));
            groundTwoCol = (BoxCollider2D)GroundTwo.GetComponentInChildren(typeof(BoxCollider2D));
            // One width serves both segments, because Update places whichever segment has scrolled
            // off exactly this far right of the other.
            _segmentWidth = groundOneCol.size.x;

            Obstacle.GetComponent<CollidableController>().OnCollision += o =>
            {
                if (o.tag == "MinigamePlayer")
                    _endGame();
            };
            ObstacleTwo.GetComponent<CollidableController>().OnCollision += o =>
            {
                if (o.tag == "MinigamePlayer")
                    _endGame();
            };
            // The animated obstacle's collider is on a child, and the obstacle is hidden on impact
            // before the run ends.
            ObstacleAnim.GetComponentInChildren<CollidableController>().OnCollision += o =>
            {
                if (o.tag == "MinigamePlayer")
                {
                    ObstacleAnim.SetActive(false);
                    _endGame();
                }
            };


            // Diamonds react only to the player. Each pickup disables its diamond, so it scores at
            // most once until _placeDiamonds reactivates it.
            diamondT.GetComponent<CollidableController>().OnCollision += o =>
            {
                if (o.tag != "MinigamePlayer") return;
                _onDiamondCollected(diamondT);
            };
            diamondL.GetComponent<CollidableController>().OnCollision += o =>
            {
                if (o.tag != "MinigamePlayer") return;
                _onDiamondCollected(diamondL);
            };
            diamondR.GetComponent<CollidableController>().OnCollision += o =>
            {
                if (o.tag != "MinigamePlayer") return;
                _onDiamondCollected(diamondR);
            };

            // _spreadDiamonds places the left diamond at the negative of this value and the right
            // one at the positive.
            _initialSpread = diamondR.transform.localPosition.x;
            Debug.Log("initial spread is " + _initialSpread);

            // Captured once so _resetDiamonds can undo the height and spread changes each
            // challenge makes before the next one is laid out.
            diamondSInitial = DiamondSet.transform.position;
            diamondLInitial = diamondL.transform.localPosition;
            diamondTInitial = diamondT.transform.localPosition;
            diamondRInitial = diamondR.transform.localPosition;

            // Kept so gravity can be restored after jumps and pauses, which both set it to 0.
            _playerGravityScale = Player.GetComponent<Rigidbody2D>().gravityScale;

            Player.GetComponent<Rigidbody2D>().WakeUp();

            _startTime = Time.time;
            _running = true;

            // Since tk2d removes the shaders, we need to reload them for the ground
            var colorShader = Shader.Find("tk2d/SolidVertexColor");
            var groundMeshRenderers = GroundOne.GetComponentsInChildren<MeshRenderer>();
            // A new material per renderer keeps each mesh's texture while swapping in the named
            // shader. sharedMaterial is replaced, not edited.
            foreach (var meshRenderer in groundMeshRenderers) {
                Material material = new Material(colorShader);
                material.mainTexture = meshRenderer.sharedMaterial.mainTexture;
                meshRenderer.sharedMaterial = material;
            }

            groundMeshRenderers = GroundTwo.GetComponentsInChildren<MeshRenderer>();
            foreach (var meshRenderer in groundMeshRenderers) {
                Material material = new Material(colorShader);
                material.mainTexture = meshRenderer.sharedMaterial.mainTexture;
                meshRenderer.sharedMaterial = material;
            }

            // FixedUpdate is skipped while paused, so gravity is turned off to stop it acting on
            // the player while the world stands still, and the stored value is put back on resume.
            OnPausedUnpaused = (v) => {
                if (v) {
                    Player.GetComponent<Rigidbody2D>().gravityScale = 0;
                } else {
                    Player.GetComponent<Rigidbody2D>().gravityScale = _playerGravityScale;
                }
            };
        }

        /// <summary>
        /// Restores the set position and the three diamonds' local positions captured in Start.
        /// </summary>
        private void _resetDiamonds()
        {
            DiamondSet.transform.position = diamondSInitial;
            diamondL.transform.localPosition = diamondLInitial;
            diamondT.transform.localPosition = diamondTInitial;
            diamondR.transform.localPosition = diamondRInitial;
        }

        /// <summary>
        /// Moves only the set's x and reactivates all three diamonds. Callers hide the diamonds a
        /// layout does not use afterwards.
        /// </summary>
        private void _placeDiamonds(float x)
        {
            var pos = DiamondSet.transform.position;
            diamondL.SetActive(true);
            diamondT.SetActive(true);
            diamondR.SetActive(true);
            pos.x = x;
            DiamondSet.transform.position = pos;

        }

        /// <summary>
        /// Places the left and right diamonds symmetrically at minus and plus _initialSpread times
        /// ratio. For example, an initial spread of 2 and a ratio of 0.75 puts them at -1.5 and
        /// 1.5.
        /// </summary>
        private void _spreadDiamonds(float ratio)
        {
            Debug.Log("Initial spread is " + _initialSpread + "spreading by " + ratio);
            float spread = _initialSpread * ratio;
            var posL = diamondL.transform.localPosition;
            var posR = diamondR.transform.localPosition;
            posL.x = -spread;
            posR.x = spread;
            diamondL.transform.localPosition = posL;
            diamondR.transform.localPosition = posR;
        }


        /// <summary>
        /// Places diamonds only, with no obstacles. Random.Range with int arguments excludes the
        /// maximum, so rnd runs from 0 to 3 and each layout has equal odds.
        /// </summary>
        void placeEasyChallenge()
        {
            _placeDiamonds(RightEdge);
            int rnd = UnityEngine.Random.Range(0, 4);
            if (rnd == 0) {
                //center high diamond a little
                var pos = diamondT.transform.localPosition;
                var posL = diamondL.transform.localPosition;
                pos.y = posL.y;
                diamondT.transform.localPosition = pos;
            } else if (rnd == 1) {
                // Bring apex closer together
                var pos = diamondR.transform.localPosition;
                var posMid = diamondT.transform.localPosition;
                var posSide = diamondL.transform.localPosition;
                // The right diamond rises to twice the top diamond's lead over the left one. With
                // the left at 1 and the top at 3, it goes to 4, above the top.
                pos.y = (posMid.y - posSide.y) * 2;
                diamondR.transform.localPosition = pos;
                _spreadDiamonds(0.75f);
            } else if (rnd == 2) {
                //"raise" diamonds
                var pos = DiamondSet.transform.position;
                // Integer range, so the set sits at world height 1 or 2.
                pos.y = UnityEngine.Random.Range(1, 3);
                DiamondSet.transform.position = pos;
            } else {
                // Swaps heights: the side diamonds take the top diamond's height and the middle
                // one takes the left's, turning the arc upside down.
                var posL = diamondL.transform.localPosition;
                var posT = diamondT.transform.localPosition;
                var posR = diamondR.transform.localPosition;
                var h = posT.y;
                var l = posL.y;
                posL.y = h;
                posT.y = l;
                posR.y = h;
                diamondL.transform.localPosition = posL;
                diamondT.transform.localPosition = posT;
                diamondR.transform.localPosition = posR;
            }
        }
        /// <summary>
        /// Puts the shared Obstacle at RightEdge with a diamond layout, and sets _perfection to the
        /// count reached if every diamond in it is taken.
        /// </summary>
        void placeMediumChallenge()
        {
            var posO = Obstacle.transform.position;
            int rnd = UnityEngine.Random.Range(0, 2);
            if (rnd == 0) {
                // animated rail + two \/ diamond set, 1st low 2nd hight
                posO.x = RightEdge;
                _placeDiamonds(RightEdge);
                var pos = DiamondSet.transform.position;
                // The obstacle and the set share one random integer height from 2 to 4. With the
                // top diamond hidden, only the two side diamonds remain, hence +2.
                posO.y = pos.y = UnityEngine.Random.Range(2, 5);
                diamondT.SetActive(false);
                _perfection = _collectedDiamonds + 2;
                DiamondSet.transform.position = pos;
                Obstacle.transform.position = posO;
            } else if (rnd == 1) {
                //spining rail near the ground + diamond set to jump over 1st element closer
                posO.x = RightEdge;
                posO.y = 1f;
                _placeDiamonds(RightEdge);
                var posM = diamondT.transform.localPosition;
                posM.y = UnityEngine.Random.Range(2, 4);
                // The spread grows with the middle diamond's height: height 2 keeps the original
                // spread, and height 3 widens it by half.
                _spreadDiamonds(posM.y / 2);
                Debug.Log("Mid diamond now at height " + posM.y);
                diamondT.transform.localPosition = posM;
                Obstacle.transform.position = posO;
                _perfection = _collectedDiamonds + 3;
            }
        }

        /// <summary>
        /// Hard layouts set _perfection to -1, so there is no bonus target.
        /// </summary>
        void placeHardChallenge()
        {
            var posO = Obstacle.transform.position;
            var posOA = ObstacleAnim.transform.position;
            int rnd = UnityEngine.Random.Range(0, 2);
            if (rnd == 0) {
                // cut 1st element and raise 2nd, make animated dude jump to get diamond
                posOA.x = RightEdge;
                Debug.Log("putting animated guy at " + posOA.x);
                ObstacleAnim.transform.position = posOA;
                Debug.Log("Is now " + ObstacleAnim.transform.position.x);
                // The diamonds start half a unit past the animated obstacle.
                _placeDiamonds(RightEdge + 0.5f);
                diamondR.SetActive(false);
                var posL = diamondL.transform.localPosition;
                var posT = diamondT.transform.localPosition;
                // The left diamond moves to the centre at height 1 with the top one at height 3,
                // giving a vertical pair, and the right one is hidden.
                posL.x = 0;
                posL.y = 1;
                posT.y = 3;
                diamondL.transform.localPosition = posL;
                diamondT.transform.localPosition = posT;
                _perfection = -1;
            } else {
                //spining blade at foot level, moving blade at head level + diamond trail running under at full speed, single in the air
                var posOT = ObstacleTwo.transform.position;
                var posT = diamondT.transform.localPosition;
                // The chained assignment puts the Obstacle, the second obstacle and the set all at
                // RightEdge. Only the top diamond stays active.
                _placeDiamonds(posO.x = posOT.x = RightEdge);
                diamondL.SetActive(false);
                diamondR.SetActive(false);
                posO.y = 1;
                posT.y = 2;
                posOT.y = 4.25f;
                diamondT.transform.localPosition = posT;
                _perfection = -1;
                Obstacle.transform.position = posO;
                ObstacleTwo.transform.position = posOT;
            }
        }

        /// <summary>
        /// Every challenge starts from the reset layout, and every branch moves the set back to
        /// RightEdge, which also clears the trigger in Update.
        /// </summary>
        void placeChallenge()
        {
            _resetDiamonds();
            if (_difficulty == 0)
                placeEasyChallenge();
            else if (_difficulty == 1)
                placeMediumChallenge();
            else
                placeHardChallenge();

        }

        /// <summary>
        /// Runs the jump logic and scrolls the world. Positions change by a fixed amount per
        /// physics step, so the scroll speed depends on the fixed timestep.
        /// </summary>
        void FixedUpdate()
        {
            // A buffered press turns into a jump on the first physics step where the player
            // touches ground within JumpPrefireTime of that press.
            if (!_running) return;
            if (GamePaused) return;
            // jump request
            if (Time.fixedTime - _jumpPrefire < JumpPrefireTime && _playerOnTheGround())
                _jumpStarted = Time.fixedTime;

            // jump ended
            if (_jumpPrefireEnded > _jumpPrefire && _jumpPrefireEnded - _jumpPrefire <= Time.fixedTime - _jumpStarted
                && (_jumpStarted > _jumpPrefire || Time.fixedTime - _jumpPrefire >= JumpPrefireTime)) {               
                // Reached when a buffered press was released before landing and the jump has now
                // lasted as long as the press was held. For example, a press held 0.3 s in mid-air
                // gives a 0.3 s jump after landing. All three timestamps go back to unset, as they
                // also do once a buffered press has gone JumpPrefireTime without a landing.
                Player.GetComponent<Rigidbody2D>().gravityScale = _playerGravityScale;
                _jumpStarted = _jumpPrefireEnded = _jumpPrefire = -1000;
            }
            

            // handles Player jump
            if (Time.fixedTime - _jumpStarted < MaxJumpLength) {
                // Gravity at its normal value marks the first step of a jump: one upward force is
                // applied and gravity is turned off, so the player keeps rising until the window
                // closes. For example, a press on the ground at t=10 with MaxJumpLength 0.5 rises
                // until t=10.5 at most. A release at 10.2 resets _jumpStarted, and the else branch
                // restores gravity on the next step.
                if (Player.GetComponent<Rigidbody2D>().gravityScale == _playerGravityScale) {
                    Player.GetComponent<Rigidbody2D>().AddForce(new Vector2(0, JumpForce));
                    Player.GetComponent<Rigidbody2D>().gravityScale = 0;
                }
            } else {
                // Also runs on every step with no jump, keeping gravity at its stored value.
                Player.GetComponent<Rigidbody2D>().gravityScale = _playerGravityScale;
                _jumpStarted = -1000;
            }

            float speed = InitialSpeed;

            // Move ground
            var groundPosOne = GroundOne.transform.position;
            var groundPosTwo = GroundTwo.transform.position;
            var obstaclePos = Obstacle.transform.position;
            var obstaclePosTwo = ObstacleTwo.transform.position;
            var obstaclePosAnim = ObstacleAnim.transform.position;
            var diamondSPos = DiamondSet.transform.position;
            var cloudNearPos = cloudNear.transform.position;
            var cloudFarPos = cloudFar.transform.position;

            groundPosOne.x = groundPosOne.x - speed;
            groundPosTwo.x = groundPosTwo.x - speed;
            obstaclePos.x = obstaclePos.x - speed;
            obstaclePosTwo.x = obstaclePosTwo.x - speed;
            obstaclePosAnim.x = obstaclePosAnim.x - speed;
            diamondSPos.x = diamondSPos.x - speed;
            // Clouds move at a half and a fifth of the ground speed for parallax. With a speed of
            // 0.1, the near cloud moves 0.05 and the far one 0.02 per step.
            cloudNearPos.x = cloudNearPos.x - speed / 2;
            cloudFarPos.x = cloudFarPos.x - speed / 5;

            GroundOne.transform.position = groundPosOne;
            GroundTwo.transform.position = groundPosTwo;
            Obstacle.transform.position = obstaclePos;
            ObstacleTwo.transform.position = obstaclePosTwo;
            ObstacleAnim.transform.position = obstaclePosAnim;
            DiamondSet.transform.position = diamondSPos;
            cloudNear.transform.position = cloudNearPos;
            cloudFar.transform.position = cloudFarPos;
        }

        void Update()
        {
            if (!_running) return;
            if (GamePaused) return;
            var cloudNearPos = cloudNear.transform.position;
            var cloudFarPos = cloudFar.transform.position;
            // Clouds that pass x 0 wrap back to the right. Integer Random.Range excludes its
            // maximum, so the near cloud lands at 40 to 59 and the far one at 35 to 44.
            if (cloudNearPos.x < 0)
                cloudNearPos.x = 50 + UnityEngine.Random.Range(-10,10);
            if (cloudFarPos.x < 0)
                cloudFarPos.x = 40 + UnityEngine.Random.Range(-5, 5);
            cloudNear.transform.position = cloudNearPos;
            cloudFar.transform.position = cloudFarPos;

            // Place ground segments
            var posOne = GroundOne.transform.position;
            var posTwo = GroundTwo.transform.position;

            // A segment whose collider's right edge has passed x 0 jumps to one segment width
            // right of the other. The else-if moves at most one segment per frame.
            if (groundOneCol.bounds.max.x < 0) {
                posOne.x = posTwo.x + _segmentWidth;
                GroundOne.transform.position = posOne;
            } else if (groundTwoCol.bounds.max.x < 0) {
                posTwo.x = posOne.x + _segmentWidth;
                GroundTwo.transform.position = posTwo;
            }

            // Place a new challenge when needed
            if (diamondR.transform.position.x < -2) {
                placeChallenge();
            }
        }

        /// <summary>
        /// Grounded means touching either ground collider.
        /// </summary>
        private bool _playerOnTheGround()
        {
            return Player.GetComponent<Collider2D>().IsTouching(groundOneCol) ||
                   Player.GetComponent<Collider2D>().IsTouching(groundTwoCol);
        }

        /// <summary>
        /// A press on the ground starts a jump at once, and a press in mid-air is stored as a
        /// buffered press for FixedUpdate. Fixed time is used so these stamps compare directly with
        /// Time.fixedTime there.
        /// </summary>
        private void _pressGesture_pressed(object sender, EventArgs e)
        {
            if (!_running) return;
            if (GamePaused) return;
            if (_playerOnTheGround()) {
                _jumpStarted = Time.fixedTime;
            } else {
                _jumpPrefire = Time.fixedTime;
            }
        }

        /// <summary>
        /// A release always ends a jump in progress. If the press was buffered and no jump has
        /// started since, the release time is kept so the later jump lasts as long as the press
        /// did.
        /// </summary>
        private void _pressGesture_released(object sender, EventArgs e)
        {
            if (!_running) return;
            if (GamePaused) return;
            if (_jumpPrefire > _jumpStarted)
                _jumpPrefireEnded = Time.fixedTime;
            _jumpStarted = -1000;
        }

        /// <summary>
        /// Clearing _running first makes the update loops, touch handlers and IsCharacterAlive
        /// treat the run as over while the death animation plays. EndGame is called only when that
        /// animation completes.
        /// </summary>
        private void _endGame()
        {
            _running = false;
            Player.GetComponent<Rigidbody2D>().Sleep();

            var playerAnimation = Player.GetComponentInChildren<SkeletonAnimation>();

            var skeleton = playerAnimation.skeleton;
            // Looks up the animation by name in the skeleton data and plays it once on track 0,
            // starting from the setup pose.
            Spine.Animation death = skeleton.Data.animations.Find((x) => { return x.name == "death2"; });
            skeleton.SetToSetupPose();
            playerAnimation.state.SetAnimation(0, death, false);
            playerAnimation.state.Complete += (state, trackIndex, loopCount) => {
                EndGame();
            };
            Debug.Log("Game took " + (Time.time - _startTime));
            Debug.Log("You scored " + _collectedDiamonds + " points");
        }

        private void _onDiamondCollected(GameObject diamond)
        {
            // particles
            var pos = diamond.transform.position;
            var rot = particles.transform.rotation;
            // Each pickup clones the particles template at the diamond, under the same parent, and
            // destroys the clone after the system's duration.
            var newParticles = Instantiate(particles, pos, rot);
            newParticles.transform.SetParent(particles.transform.parent);
            newParticles.SetActive(true);
            Destroy(newParticles, newParticles.GetComponent<ParticleSystem>().duration);
            _collectedDiamonds++;
            Debug.Log("DING! Now at " + _collectedDiamonds + " diamonds total");
            // Only logs, and only when the challenge's target count is hit exactly.
            if (_collectedDiamonds == _perfection)
                Debug.Log("BONUS DUCKS");
            _adjustDifficulty();
            // Disable diamond
            diamond.SetActive(false);

            SetScore(_collectedDiamonds);
        }

        /// <summary>
        /// Difficulty steps up at 6 and 10 diamonds: 0 to 5 is easy, 6 to 9 medium, and 10 or more
        /// hard. It never drops, since the count only rises.
        /// </summary>
        private void _adjustDifficulty()
        {
            if (_collectedDiamonds >= 6)
                _difficulty = 1;
            if (_collectedDiamonds >= 10)
                _difficulty = 2;
            Debug.Log("Current difficulty: " + _difficulty);
        }

        /// <summary>
        /// Delegates to the base StartGame with this mini-game's identifier string.
        /// </summary>
        public static UniRx.IObservable<MiniGameBase> StartGame(GameDoneHandler OnGameDone)
        {
            return StartGame("MiniGame_EndlessRunner", OnGameDone);
        }

        /// <summary>
        /// Stays true until an obstacle hit calls _endGame.
        /// </summary>
        protected override bool IsCharacterAlive()
        {
            return _running;
        }
    }
}
