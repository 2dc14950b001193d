using System;
using Config;

/// <summary>
/// One face expression; its place in AvtarExpression.expressions is its blend-shape index on the
/// face mesh.
/// </summary>
[Serializable]
public class BlendShapeData
{
    public Expression expression;
    public float maxValue = 100f;
}
