/*
 * Serializable struct pairing a baseNumber string and locatorNumber with a sprite.
 */
using UnityEngine;

[System.Serializable]
public struct BaseNumSprite
{
    public string baseNumber;
    public int locatorNumber;
    public Sprite sprite;
}
