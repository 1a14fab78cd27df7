/*
 * Base class for save data assets; subclasses merge another save into themselves, report whether
 * they are local, and save locally.
 */
using System;
using UnityEngine;

namespace H.Common
{
    [Serializable]
    public abstract class AbstractSaveData : ScriptableObject
    {
        protected bool isLocal = false;

        public abstract void MergeSave(AbstractSaveData mergeWith);

        public abstract bool IsLocal { get; }

        public abstract void SaveLocally();
    }
}
