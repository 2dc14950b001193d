/*
 * Animates one blend shape of a SkinnedMeshRenderer in an endless loop. Each cycle picks a random
 * target weight from 0 to 100 and tweens to it over a random time within lerpDurationVec. It then
 * waits a random time within waitDurationVec (x as minimum, y as maximum) and calls Start again.
 */
using UnityEngine;
using DG.Tweening;



public partial class BlendShapeDoTween
{
    public int blendShape;


    private float currentPosition;
    private float nextPosition;
    private float lerpDuration;
    private float waitDuration;
    private Sequence mySequence;
    private SkinnedMeshRenderer smr;


    public BlendShapeDoTween(SkinnedMeshRenderer _smr)
    {
        smr = _smr;
    }



    // Start is called before the first frame update
    void Start()
    {
        // Each cycle starts from the previous target, so the weight moves on without a jump; the
        // first cycle starts from 0.
        currentPosition = nextPosition;
        nextPosition = Random.Range(0f, 100f);
        lerpDuration = Random.Range(lerpDurationVec.x, lerpDurationVec.y);
        waitDuration = Random.Range(waitDurationVec.x, waitDurationVec.y);

        PlaySequence();
    }



    private void PlaySequence()
    {
        // The previous sequence is killed before a new one is built.
        mySequence.Kill();
        mySequence = DOTween.Sequence();
        mySequence.Append(DOTween.To(AdjustBlendShape, currentPosition, nextPosition, lerpDuration));
        // Calling Start on completion is what keeps the cycle going.
        mySequence.AppendInterval(waitDuration).OnComplete(Start);
        mySequence.PlayForward();
    }



    public void AdjustBlendShape(float f)
    {
        smr.SetBlendShapeWeight(blendShape, f);
    }
}
