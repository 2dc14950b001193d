using UnityEngine;

/// <summary>
/// Random ranges (min in x, max in y), in seconds, of each blend-shape tween and of the pause after it.
/// </summary>
public partial class BlendShapeDoTween
{
    public Vector2 lerpDurationVec = new Vector2(0.5f, 1.5f);
    public Vector2 waitDurationVec = new Vector2(1f, 3f);
}
