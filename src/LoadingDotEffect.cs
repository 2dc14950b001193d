using UnityEngine;
using TMPro;


public class LoadingDotEffect : MonoBehaviour
{
    public bool isTextMeshPro = true;
    public string displayText;

    private object textMesh;
    private bool isEffectOn;

    void Start()
    {
        if (displayText == null)
            displayText = "";

    }



    void Update()
    {
    }



    /// <summary>
    /// Animates a loading label by showing displayText followed by 0 to 3 dots, one step per second
    /// while the object is enabled. Each step schedules the next through a one-second coroutine
    /// worker and passes the next dot count as the worker's data. After disabling, the chain ends
    /// at its next step.
    /// </summary>
    private void OnEnable()
    {
        isEffectOn = true;
        StartEffect(null);
    }



    private void OnDisable()
    {
        isEffectOn = false;
    }



    private void StartEffect(object data)
    {
        if (!isEffectOn)
            return;

        // The first call from OnEnable passes null, which starts at zero dots.
        var dotLength = data == null ? 0 : (int)data;


        ShowEffect(dotLength);

        dotLength++;

        // The count runs 0, 1, 2, 3 and then back to 0.
        if (dotLength > 3)
            dotLength = 0;

        var worker = Utils.CreateCoroutineWorker();
        worker.OnCoroutineCompleted += StartEffect;
        worker.objData = dotLength;
        worker.StartWaitCoroutine(1);
    }



    private void ShowEffect(int dotLength)
    {
        // PadLeft on an empty string gives exactly dotLength dots. When isTextMeshPro is false,
        // nothing is shown.
        if (isTextMeshPro)
            GetComponent<TextMeshProUGUI>().text = displayText + "".PadLeft(dotLength, '.');
    }

}
