/*
 * Spawns a smoke effect on top of whatever the player lands on or stacks onto, but only when the
 * jump controller's current state is in allowedLandingTypes. OnStackedUp and OnLanded share one
 * handler, which passes the landed-on component to a coroutine. The coroutine waits delay seconds,
 * then places the effect at the top centre of that component.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using H.Games.StackEyes.Gameplay.Common.Utils;
using H.Games.StackEyes.Gameplay.Game.Player;
using H.Games.StackEyes.Gameplay.Game.Stack.Obstacles;

namespace H.Games.StackEyes.Gameplay.Effects
{
    public class PlayerLandingController : MonoBehaviour
    {
        [Header("Settings")]
        [SerializeField] private GameObject template;

        [SerializeField] private float delay;
        [SerializeField] private JumpController.StateEnum[] allowedLandingTypes;

        [Header("Dependencies")]
        [SerializeField] private PlayerController player;

        private JumpController playerJumpController;

        private void Awake()
        {
            playerJumpController = player.GetComponent<JumpController>();
        }

        private void Start()
        { }

        private void OnEnable()
        {
            player.OnStackedUp += ProcessPlayerLanded;
            player.OnLanded += ProcessPlayerLanded;
        }

        private void OnDisable()
        {
            if (player != null)
            {
                player.OnStackedUp -= ProcessPlayerLanded;
                player.OnLanded -= ProcessPlayerLanded;
            }
        }

        private void ProcessPlayerLanded(UnityEngine.Component component)
        {
            // The state is read at the moment of the event. The loop stops at the first match, so
            // duplicate entries never start two effects, and an empty array turns the smoke off.
            foreach (var type in allowedLandingTypes)
            {
                if (playerJumpController.State == type)
                {
                    StartCoroutine(ShowSmoke(component));
                    break;
                }
            }
        }

        private IEnumerator ShowSmoke(UnityEngine.Component component)
        {
            var boxCollider = component.GetComponent<BoxCollider2D>();
            // Components without a BoxCollider2D get no smoke, and the coroutine ends without
            // waiting.
            if (boxCollider != null)
            {
                yield return new WaitForSeconds(delay);

                // Read after the delay, so a moving surface is followed. If GetHeight returns 2
                // for a body at y 3, the smoke appears at y 4.
                var position = GetPosition(component);
                var offset = Vector2.up * BoxColliderUtils.GetHeight(component) / 2;

                var instance = CFX_SpawnSystem.GetNextObject(template, true);
                instance.transform.position = position + offset;
            }
        }

        private Vector2 GetPosition(UnityEngine.Component component)
        {
            var body = component.GetComponent<Rigidbody2D>();
            // The Rigidbody2D position is used when one exists; otherwise the transform position.
            return (body != null) ? body.position : (Vector2)component.transform.position;
        }
    }
}
