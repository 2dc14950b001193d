/*
 * Pairs a level with its game object for editing in the inspector.
 */
using System;
using UnityEngine;

namespace LorvoNex
{
    [Serializable] public class PlayerLevelObjects
    {
        public Config.Level level;
        public GameObject obj;
    }
}
