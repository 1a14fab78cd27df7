/*
 * Holds a development "Always continue" switch that other code reads through AlwaysContinue; a
 * development button registered in Start flips it on each click.
 */
using UnityEngine;
using UnityEngine.Events;

using HCommon = H.Common.HCommon;

namespace H.Games.StackEyes.Gameplay.Customizing
{
    public class GameCustomizer :
        MonoBehaviour
    {
        private UnityAction OnAlwaysContinueClicked;

        [SerializeField] private bool alwaysContinue;

        public bool AlwaysContinue { get { return alwaysContinue; } }

        private void Start()
        {
            // Start runs after OnEnable, so the delegate passed here already holds
            // ProcessAlwaysContinueClicked. Delegates are immutable, so later += or -= on the
            // field does not change what the button holds.
            HCommon.Development.AddDevelopmentButton("Always continue", OnAlwaysContinueClicked);
        }

        private void OnEnable()
        {
            OnAlwaysContinueClicked += ProcessAlwaysContinueClicked;
        }

        private void OnDisable()
        {
            OnAlwaysContinueClicked -= ProcessAlwaysContinueClicked;
        }

        private void ProcessAlwaysContinueClicked()
        {
            alwaysContinue = !alwaysContinue;
        }
    }
}
