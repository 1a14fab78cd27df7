// Stand-in for the maker's save service (H.Common.BriroVik). Not the real framework: one save object
// per type, made on first request and kept across scene loads; cleared by Host.Reset.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace H.Common
{
    /// <summary>The framework's save access point.</summary>
    public static class BriroVik
    {
        static BriroVik()
        {
            Host.AddResetHook(() => Save = new SaveService());
        }

        public static SaveService Save { get; private set; } = new SaveService();
    }

    /// <summary>Hands out the one save object of each save type.</summary>
    public sealed class SaveService
    {
        private readonly Dictionary<Type, ScriptableObject> saves = new Dictionary<Type, ScriptableObject>();

        /// <summary>
        /// The save object of type T, made with ScriptableObject.CreateInstance on the first call.
        /// T is the game's save type (an H.Common.AbstractSaveData, which lives in the game's code;
        /// this assembly cannot name it, so the constraint is its base, ScriptableObject).
        /// </summary>
        public T GetGameSave<T>() where T : ScriptableObject
        {
            if (saves.TryGetValue(typeof(T), out ScriptableObject save) && save != null)
            {
                return (T)save;
            }
            T created = ScriptableObject.CreateInstance<T>();
            saves[typeof(T)] = created;
            return created;
        }
    }
}
