/*
 * Drives a Rigidbody2D along the straight line from a start point to an end point at a set speed,
 * either bouncing back on each axis or stopping when the end is reached. InitMoveConstraints comes
 * first: it resets the required IResettable, stores both points, computes the velocity and places
 * the object at the start. StartMoving then lets FixedUpdate push the stored velocity into the
 * body on every physics step. On a non-reversible path, OnStopped fires when the next step would
 * pass the end.
 */
using H.Games.StackEyes.Gameplay.Common;
using UnityEngine;
using UnityEngine.Events;

namespace H.Games.StackEyes.Gameplay.Game
{
    [RequireComponent (typeof (IResettable))]
    [RequireComponent (typeof (Rigidbody2D))]
    public class Movable : MonoBehaviour
    {
        public UnityAction OnStopped;

        [SerializeField] private Vector3 startPosition;
        [SerializeField] private Vector3 endPosition;
        private Vector3 velocity;
        [SerializeField] private float speed;
        [SerializeField] private bool reversible;

        private bool moving;

        public float Speed
        {
            get { return speed; }
            set
            {
                speed = value;
            }
        }

        public bool Reversible
        {
            set { reversible = value; }
        }

        public Vector3 Velocity
        {
            get { return velocity; }
        }

        private IResettable resettable;
        private Rigidbody2D rigidBody;

        #region MonoBehaviour

        private void Awake ()
        {
            resettable = GetComponent<IResettable> ();
            rigidBody = GetComponent<Rigidbody2D> ();

            moving = false;
        }

        private void FixedUpdate ()
        {
            if (moving)
            {
                Move ();
                // The X check runs before the Y check; a path that stops on X is not checked on Y,
                // so OnStopped is raised once.
                if (ShouldChangeXDirection ())
                {
                    if (reversible)
                        ChangeXDirection ();
                    else
                    {
                        StopMoving ();
                        OnStopped.Invoke ();
                    }
                }
                if (moving && ShouldChangeYDirection ())
                {
                    if (reversible)
                        ChangeYDirection ();
                    else
                    {
                        StopMoving ();
                        OnStopped.Invoke ();
                    }
                }
            }
        }

        #endregion

        private bool ShouldChangeXDirection ()
        {
            // True when the next physics step would carry the body past endPosition.x while it
            // moves away from the start. The first clause skips axes whose travel is shorter than
            // one step. For example, with start x 0, end x 5, speed 10 and step 0.02, 5 >= 0.2
            // holds, so at x 4.9 with velocity 10 the test 4.9 + 0.2 > 5 fires.
            return Mathf.Abs (startPosition.x - endPosition.x) >= Speed * Time.fixedDeltaTime &&
                ((rigidBody.position.x > startPosition.x &&
                rigidBody.velocity.x > 0f &&
                rigidBody.position.x + rigidBody.velocity.x * Time.fixedDeltaTime > endPosition.x) ||
                (rigidBody.position.x < startPosition.x &&
                rigidBody.velocity.x < 0f &&
                rigidBody.position.x + rigidBody.velocity.x * Time.fixedDeltaTime < endPosition.x));
        }

        private bool ShouldChangeYDirection ()
        {
            return Mathf.Abs (startPosition.y - endPosition.y) >= Speed * Time.fixedDeltaTime &&
                ((rigidBody.position.y > startPosition.y &&
                rigidBody.velocity.y > 0f &&
                rigidBody.position.y + rigidBody.velocity.y * Time.fixedDeltaTime > endPosition.y) ||
                (rigidBody.position.y < startPosition.y &&
                rigidBody.velocity.y < 0f &&
                rigidBody.position.y + rigidBody.velocity.y * Time.fixedDeltaTime < endPosition.y));
        }

        private void ChangeXDirection ()
        {
            // This flips only the stored velocity; Move writes it to the body on the next
            // FixedUpdate.
            velocity = new Vector3 (-velocity.x, velocity.y, velocity.z);
        }

        private void ChangeYDirection ()
        {
            velocity = new Vector3 (velocity.x, -velocity.y, velocity.z);
        }

        private void Move ()
        {
            rigidBody.velocity = velocity;
        }

        public void InitMoveConstraints (Vector3 startPos, Vector3 endPos)
        {
            resettable.Reset ();

            startPosition = startPos;
            endPosition = endPos;
            // The direction is normalized before scaling, so speed is in units per second along
            // the path. From (0,0) to (3,4) at speed 10, the velocity is (6,8). Equal start and
            // end points give a zero vector.
            velocity = (endPosition - startPosition);
            velocity = velocity.normalized * Speed;

            transform.position = startPosition;
        }

        public void StartMoving ()
        {
            moving = true;
        }

        public void StopMovingImmediately ()
        {
            moving = false;
            rigidBody.velocity = Vector3.zero;
            // Besides zeroing the velocity, this freezes horizontal motion on the body. StopMoving
            // only clears the flag and leaves the last velocity on the body.
            rigidBody.constraints |= RigidbodyConstraints2D.FreezePositionX;
        }

        public void StopMoving ()
        {
            if (moving)
                moving = false;
        }
    }
}
