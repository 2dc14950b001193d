using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Scrolls the linked ScrollRect back to the top (normalized 1) each time this object is enabled.
/// </summary>
public class ResetScrollUI : MonoBehaviour
{
    public ScrollRect scrollRect;



    private void OnEnable()
    {
        scrollRect.verticalNormalizedPosition = 1;
    }
}
