/*
 * On Player.OnStartRollAnimation, counts the shown number from currentValue to currentValue plus
 * addValue over the given time. The number is formatted as four digits, and static actions are
 * raised at the start and end. For a zero or positive addValue it also sends one coin from a
 * randomized point near the start marker to the end marker, then destroys the coin.
 */
using System.Collections;
using System.Collections.Generic;
using LorvoNex;
using System;
using TMPro;
using DG.Tweening;
using UnityEngine;






public class RollNumberAnimationWorker: MonoBehaviour
{
    public GameObject contentHolder;
    public GameObject coinStartPoint;
    public GameObject coinEndPoint;
    public Transform coinObject;    
    public float duration;
    public int targetValue;

    public static Action OnRollAnimationCompleted;
    public static Action OnRollAnimationStarted;

    private TextMeshProUGUI textComponent;



    private void Awake()
    {
        Player.OnStartRollAnimation += StartRollAnimation;
        textComponent = contentHolder.GetComponent<TextMeshProUGUI>();
    }



    private void OnDestroy()
    {
        Player.OnStartRollAnimation -= StartRollAnimation;
    }



    // Start is called before the first frame update
    void Start()
    {
        
    }



    // Update is called once per frame
    void Update()
    {
        
    }



    public void StartRollAnimation(float time, int currentValue, int addValue)
    {
        bool isPositiveAdd = addValue >= 0;

        // For example, 1200 with -300 gives a target of 900.
        targetValue = currentValue + addValue;
        OnRollAnimationStarted();        

        DOTween.To(()=> currentValue, 
            (x) => {
                currentValue = x;
                // The "0000" format pads with zeros: 45 shows as "0045" and -45 as "-0045".
                textComponent.text = x.ToString("0000");
            }, 
            targetValue, 
            time)
            .OnComplete(() => OnRollAnimationCompleted());


        // Zero counts as positive, so an add of 0 still sends a coin.
        if (isPositiveAdd)
            StartBankAnimation();
    }



    private void StartBankAnimation()
    {
        var go = GameObject.Instantiate(coinObject.gameObject, coinStartPoint.transform);
        var startPoint = coinStartPoint.transform.position;
        // The start height is jittered by up to 50 units above or below the marker.
        startPoint.y = UnityEngine.Random.Range(startPoint.y - 50, startPoint.y + 50);
        StartCoroutine(MoveFromTo(go.transform, startPoint , coinEndPoint.transform.position, 250));
    }



    IEnumerator MoveFromTo(Transform objectToMove, Vector3 a, Vector3 b, float speed)
	{
        // The step advances t per fixed tick. For example, speed 250 over a distance of 500 with a
        // fixedDeltaTime of 0.02 gives 0.01, so about 100 ticks or 2 seconds.
        float step = (speed / (a-b).magnitude) * Time.fixedDeltaTime;
        float t = 0;
        while (t <= 1.0f) {
            t += step;
            objectToMove.position = Vector3.Lerp(a, b, t);
            yield return new WaitForFixedUpdate();         
        }
        // t can overshoot 1, so the coin is snapped to the end before it is destroyed.
        objectToMove.position = b;
        GameObject.Destroy(objectToMove.gameObject);

    }

}
