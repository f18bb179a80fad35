/*
 * Moves a rigidbody's transform in one of four directions at a steady rate. StartMoving sets a
 * unit speed vector for the chosen direction and StopMoving zeroes it. FixedUpdate adds that
 * vector times speedModifier to the position on every physics step.
 */
using UnityEngine;

namespace TestSceneScripts
{
    public class MovementController : MonoBehaviour
    {
        public enum Direction
        {
            up,
            down,
            left,
            right
        }

        public Rigidbody2D rigid;
        public float speedModifier;

        private Vector2 speedVector;

        public void StopMoving()
        {
            speedVector = Vector2.zero;
        }

        public void StartMoving(Direction dir)
        {
            switch(dir)
            {
                case Direction.up:
                GoUp();
                break;
                case Direction.down:
                GoDown();
                break;
                case Direction.left:
                GoLeft();
                break;
                case Direction.right:
                GoRight();
                break;
            }
        }

        private void GoLeft()
        {
            speedVector = new Vector2(-1, 0);
        }

        private void GoRight()
        {
            speedVector = new Vector2(1, 0);
        }

        private void GoUp()
        {
            speedVector = new Vector2(0, 1);
        }

        private void GoDown()
        {
            speedVector = new Vector2(0, -1);
        }

        private void FixedUpdate()
        {
            // The step is not scaled by time, so speedModifier is distance per fixed step: 0.1
            // with a 0.02 s step gives 5 units per second.
            rigid.transform.position += new Vector3(speedVector.x, speedVector.y, 0) * speedModifier;
        }
    }
}
