using UnityEngine;

/// <summary>
/// Fades its object in and out.
/// </summary>
public class UIAnimation : MonoBehaviour
{
    public float duration = 0.2f;

    public void PlayForward()
    {
        TweenAlpha.Begin(gameObject, duration, 1.0f);
    }

    public void PlayReverse()
    {
        TweenAlpha.Begin(gameObject, duration, 0.0f);
    }
}
