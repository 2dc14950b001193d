using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// While spin is true, moves every child upward at 8 units per second. A child whose anchored y
/// goes past 1000 is moved down 1600, so the strip loops. RandomPosition gives the children
/// distinct heights taken from six fixed offsets.
/// </summary>
public class Reel : MonoBehaviour
{
    public bool spin;
    private int speed;



    // Start is called before the first frame update
    void Start()
    {
        speed = 8;
    }



    // Update is called once per frame
    void Update()
    {
        if (spin)
        {
            foreach (Transform child in transform)
            {
                // Translate works in local space, scaled by the smoothed frame time.
                child.transform.Translate(Vector3.up * Time.smoothDeltaTime * speed);

                if (child.GetComponent<RectTransform>().anchoredPosition3D.y > 1000)
                {
                    // For example, a child at 1005 is moved to -595.
                    child.transform.localPosition = new Vector3(child.transform.localPosition.x, child.transform.localPosition.y - 1600, child.transform.localPosition.z);
                }
            }
        }
    }



    public void RandomPosition()
    {
        List<int> yPos = new List<int>();
        yPos.Add(200);
        yPos.Add(100);
        yPos.Add(0);
        yPos.Add(-100);
        yPos.Add(-200);
        yPos.Add(-300);

        foreach (Transform child in transform)
        {
            // Each used offset is removed, so no two children share a height. A seventh child
            // would find the list empty, and indexing would throw.
            var randomIndex = UnityEngine.Random.Range(0, yPos.Count);

            // The offset is added to the world y of the reel's parent.
            child.transform.position = new Vector3(child.transform.position.x, yPos[randomIndex] + transform.parent.GetComponent<RectTransform>().transform.position.y, child.transform.position.z);

            yPos.RemoveAt(randomIndex);
        }
    }
}
