/*
 * Plays a facial expression on a skinned mesh when PlayerObj raises OnShowExpression for this
 * object's face. The chosen expression's blend shape ramps from 0 to its maxValue over 2 seconds.
 * Meanwhile a 0.3-second eye-blink tween on the default expression's shape restarts itself from
 * its own completion callback. When the expression tween ends, the blink loop is stopped through
 * isEyeBlinkOn and Kill, and blend shapes 0 to 4 are zeroed.
 */
using System;
using System.Collections.Generic;
using Config;
using DG.Tweening;
using UnityEngine;

public class AvtarExpression : MonoBehaviour
{
    public static Action OnExpressionCompleted;

    private Expression currentExpression;
    public SkinnedMeshRenderer skinnedMeshRenderer;

    public List<BlendShapeData> expressions;

    private bool isEyeBlinkOn;
    private Tween eyeblinkTween;

    private void Awake()
    {
        PlayerObj.OnShowExpression += ShowExpression;
    }

    private void OnDestroy()
    {
        PlayerObj.OnShowExpression -= ShowExpression;
    }

    public void ShowExpression(Expression expression, GameObject faceObj)
    {
        // Every instance receives the static event, so only the one whose GameObject is faceObj
        // reacts.
        if (faceObj != gameObject)
        {
            return;
        }
        currentExpression = expression;
        isEyeBlinkOn = true;
        StartEyeBlinkExpression();

        BlendShapeData d = GetExpression(currentExpression);
        PlayBlendShape(0f, d.maxValue);
    }

    private BlendShapeData GetExpression(Expression _expression)
    {
        return expressions.Find(x => x.expression == _expression);
    }

    private void PlayEyeBlink(float startVal, float endVal)
    {
        eyeblinkTween = DOTween.To(AdjustEyeBlink, startVal, endVal, 0.3f).OnComplete(StartEyeBlinkExpression);
        eyeblinkTween.Play();
    }

    private void PlayBlendShape(float startVal, float endVal)
    {
        Sequence seq = DOTween.Sequence();
        seq.Append(DOTween.To(AdjustBlendShape, startVal, endVal, 2).OnComplete(ExpressionCompleted));
        seq.Play();
    }

    private void AdjustBlendShape(float val)
    {
        // The blend shape index is the expression's position in the expressions list, so the list
        // order must match the mesh's blend shape order.
        int index = expressions.FindIndex(x => x.expression == currentExpression);
        skinnedMeshRenderer.SetBlendShapeWeight(index, val);
    }

    private void AdjustEyeBlink(float val)
    {
        int index = expressions.FindIndex(x => x.expression == Statics.defaultExpression);
        skinnedMeshRenderer.SetBlendShapeWeight(index, val);
    }

    private void ExpressionCompleted()
    {
        // Clearing the flag makes StartEyeBlinkExpression start no further blink.
        isEyeBlinkOn = false;
        eyeblinkTween.Kill();
        eyeblinkTween = null;
        ResetSkinMeshRenderer();
    }

    private void ResetSkinMeshRenderer()
    {
        for (int i = 0; i < 5; i++)
        {
            skinnedMeshRenderer.SetBlendShapeWeight(i, 0f);
        }
    }

    private void StartEyeBlinkExpression()
    {
        if (isEyeBlinkOn)
        {
            BlendShapeData d = GetExpression(Statics.defaultExpression);
            PlayEyeBlink(0f, d.maxValue);
        }
    }
}
