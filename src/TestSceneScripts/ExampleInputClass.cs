/*
 * Drives a test character from the keyboard. W, A, S and D trigger a roll that way on the
 * animation controller and remember the matching movement direction, Q stops, E plays a random
 * death and R plays a success. The body moves only when the animation controller raises its
 * started-moving and stopped-moving events, and it uses the last remembered direction.
 */
using UnityEngine;

namespace TestSceneScripts
{
    public class ExampleInputClass : MonoBehaviour
    {
        public CharacterAnimationController CAC;
        public MovementController MC;
        private MovementController.Direction dir;

        // Use this for initialization
        void Start()
        {
            CAC.OnCharacterStartedMoving += CAC_OnCharacterStartedMoving;
            CAC.OnCharacterStoppedMoving += CAC_OnCharacterStoppedMoving;
        }

        private void CAC_OnCharacterStoppedMoving()
        {
            MC.StopMoving();
        }

        private void CAC_OnCharacterStartedMoving()
        {
            MC.StartMoving(dir);
        }

        // Update is called once per frame
        void Update()
        {
            if (Input.GetKeyDown(KeyCode.A))
            {
                CAC.TriggerRoll(MapDirection.LEFT, false);
                // CAC_OnCharacterStartedMoving passes this stored direction to MovementController.
                // Until a key is pressed it stays up, the enum's first value.
                dir = MovementController.Direction.left;
            }
            if (Input.GetKeyDown(KeyCode.D))
            {
                CAC.TriggerRoll(MapDirection.RIGHT, false);
                dir = MovementController.Direction.right;
            }
            if (Input.GetKeyDown(KeyCode.W))
            {
                CAC.TriggerRoll(MapDirection.UP, false);
                dir = MovementController.Direction.up;
            }
            if (Input.GetKeyDown(KeyCode.S))
            {
                CAC.TriggerRoll(MapDirection.DOWN, false);
                dir = MovementController.Direction.down;
            }
            if (Input.GetKeyDown(KeyCode.Q))
            {
                CAC.TriggerStopMoving(false);
            }
            if (Input.GetKeyDown(KeyCode.E))
            {
                CAC.TriggerRandomDeath();
            }
            if (Input.GetKeyDown(KeyCode.R))
            {
                CAC.TriggerSuccess();
            }
        }
    }
}
