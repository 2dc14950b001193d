/*
 * Keeps the first instance in the static instance field and destroys the GameObject of any later
 * duplicate.
 */
using System.Collections.Generic;
using UnityEngine;

public class AvtarModel : MonoBehaviour
{
    public static AvtarModel instance;

    public List<GameObject> avtarFace;

    private void Awake()
    {
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }
        instance = this;
    }
}
