/*
 * A component that holds a 48-slot integer card array, zero-filled when created.
 */
using UnityEngine;

public class DeckManager : MonoBehaviour
{
    int[] cards = new int[48];

    void Start()
    {
        
    }

    void Update()
    {
        
    }
		
}
