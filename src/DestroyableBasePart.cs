/*
 * Pairs a scene object with the part type that picks its damage sprites.
 */
using System;
using UnityEngine;

[Serializable]
public class DestroyableBasePart {
    public GameObject obj;
    public BaseDestroying.DestroyablePart type;
}
