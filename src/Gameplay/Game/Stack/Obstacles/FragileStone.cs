using UnityEngine;

namespace H.Games.StackEyes.Gameplay.Game.Stack.Obstacles
{
    /// <summary>
    /// A stone that breaks under a strong fall, leaving the player nothing to stand on.
    /// </summary>
    [RequireComponent(typeof(Stone))]
    public class FragileStone : MonoBehaviour
    {
        public void Crash()
        {
            gameObject.SetActive(false);
        }
    }
}
