/*
 * Turns pointer down and pointer up on this object into press events and a pressed flag. A press
 * counts as held only from the frame after it starts. A release takes one frame to return to idle.
 * Presses and releases that arrive in those in-between states are ignored.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace H.Games.StackEyes.Gameplay.Input
{
    public class InputController : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        public UnityAction OnPressedDown;
        public UnityAction OnPressedUp;

        private StateEnum state;

        public bool IsPressed => state == StateEnum.Pressed;

        public void OnPointerDown(PointerEventData eventData)
        {
            if (state == StateEnum.Idle)
            {
                state = StateEnum.PressStarted;
                StartCoroutine(SwitchPhase(StateEnum.PressStarted, StateEnum.Pressed));

                OnPressedDown?.Invoke();
            }
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            if (state == StateEnum.Pressed)
            {
                state = StateEnum.PressEnded;
                StartCoroutine(SwitchPhase(StateEnum.PressEnded, StateEnum.Idle));

                OnPressedUp?.Invoke();
            }
        }

        /// <summary>
        /// Advances only if nothing changed the state during the frame it waited.
        /// </summary>
        private IEnumerator SwitchPhase(StateEnum from, StateEnum to)
        {
            yield return null;

            if (state == from)
            {
                state = to;
            }
        }

        private enum StateEnum
        {
            Idle,
            PressStarted,
            PressEnded,
            Pressed
        }
    }
}
