/*
 * Base for components that set an item's scale through Scale.
 */
using UnityEngine;

namespace H.Games.StackEyes.Gameplay.Game.Stack.Scalers
{
    public abstract class ItemScaler : MonoBehaviour
    {
        public abstract void Scale(Component item);
    }
}
