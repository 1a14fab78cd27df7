/*
 * Keeps the camera's follow limits and zoom in step with the player's stack and jump state. It
 * listens to the player controller for stacking and state changes and to the jump controller for
 * jump states. On these events it moves a height marker to the stack height, sets the follower's
 * top limit to that height plus the offset saved at Start, and gives the zoomer the stack index or
 * a zoom mode. During an extra jump the marker is added as a follow target and the top limit is
 * lifted, so the follower averages the marker with its other targets; standing undoes both
 * changes.
 */
using H.Games.StackEyes.Gameplay.Animations;
using H.Games.StackEyes.Gameplay.Controllers;
using H.Games.StackEyes.Gameplay.Game.Common;
using H.Games.StackEyes.Gameplay.Game.Player;
using H.Games.StackEyes.Gameplay.Game.Stack;
using H.Games.StackEyes.Gameplay.Game.Stack.Obstacles;
using UnityEngine;

namespace H.Games.StackEyes.Gameplay.Game
{
    [RequireComponent (typeof (Camera))]
    [RequireComponent (typeof (Follower))]
    [RequireComponent (typeof (H.Games.StackEyes.Common.AdjustableCamera))]
    public class StackCamera : MonoBehaviour
    {
        #region Values

        [Header ("Settings")]
        [SerializeField] private Transform stackHeightIndicator;
        [SerializeField] private float minStrongFallHeight;

        [Header ("Dependencies")]
        [SerializeField] private GameplayController gameplayController;
        [SerializeField] private StackController stackController;
        [SerializeField] private StackHeightController stackHeightController;
        [SerializeField] private PlayerController playerController;
        [SerializeField] private JumpController jumpController;
        [SerializeField] private Follower follower;

        private Zoomer zoomer;

        private float followerTopOffset;

        #endregion

        #region MonoBehaviour

        private void Awake ()
        {
            zoomer = GetComponent<Zoomer> ();
        }

        private void Start ()
        {
            // Read once, before UpdateSettings rewrites Top, so followerTopOffset keeps the
            // Inspector value. For example, a Top of 3 and a stack height of 12 give a top limit
            // of 15.
            followerTopOffset = follower.Top;

            UpdateSettings ();
        }

        private void OnEnable ()
        {
            playerController.OnStackedUp += ProcessPlayerStackedUp;
            playerController.OnStateChanged += ProcessPlayerStateChanged;
            jumpController.OnStateChanged += ProcessPlayerJumpStateChanged;
        }

        private void OnDisable ()
        {
            if (playerController != null)
            {
                playerController.OnStackedUp -= ProcessPlayerStackedUp;
                playerController.OnStateChanged -= ProcessPlayerStateChanged;
            }
            if (jumpController != null) 
                jumpController.OnStateChanged -= ProcessPlayerJumpStateChanged;
        }

        #endregion

        #region Logic

        private void ProcessPlayerStackedUp (Stone stone)
        {
            UpdateSettings ();
        }

        // For dead state, see ProcessPlayerStateChanged
        private void UpdateSettings ()
        {
            if (!playerController.Dead)
            {
                stackHeightIndicator.position = new Vector3 (stackHeightIndicator.position.x, stackHeightController.Height, stackHeightIndicator.position.z);
                follower.Top = stackHeightController.Height + followerTopOffset;

                zoomer.ZoomIndex = stackController.CurrentIndex;
            }
        }

        private void ProcessPlayerStateChanged (PlayerController.StateEnum state)
        {
            // Death resets the zoom to index 0 but leaves the follower and marker as they were.
            // Any other state re-applies the top limit and zoom index without moving the marker.
            if (state == PlayerController.StateEnum.Dead)
                zoomer.ZoomIndex = 0;
            else
            {
                follower.Top = stackHeightController.Height + followerTopOffset;
                zoomer.ZoomIndex = stackController.CurrentIndex;
            }
        }

        private void ProcessPlayerJumpStateChanged (JumpController.StateEnum state)
        {
            switch (state)
            {
                case JumpController.StateEnum.StrongFalling:
                    ProcessStrongFalling ();
                    break;
                case JumpController.StateEnum.ExtraJumping:
                    ProcessExtraJumping ();
                    break;
                case JumpController.StateEnum.Standing:
                    ProcessStanding ();
                    break;
            }
        }

        private void ProcessStrongFalling ()
        {
            // Switches the zoom only when the jumper is more than minStrongFallHeight above the
            // stack. A height of 2 with a minimum of 3 keeps the current mode.
            if (jumpController.transform.position.y - stackHeightController.Height > minStrongFallHeight)
                zoomer.ZoomMode = Zoomer.ZoomModeEnum.StrongFall;
        }

        private void ProcessExtraJumping ()
        {
            zoomer.ZoomMode = Zoomer.ZoomModeEnum.ExtraJump;
            follower.AddTarget (stackHeightIndicator);
            follower.ConstrainTop = false;
        }

        private void ProcessStanding ()
        {
            zoomer.ZoomMode = Zoomer.ZoomModeEnum.Default;
            // List.Remove returns false and changes nothing if the marker was never added, as when
            // standing follows a normal jump.
            follower.RemoveTarget (stackHeightIndicator);
            follower.ConstrainTop = true;
        }

        #endregion
    }
}
