// Stand-in for NGUI, the UI toolkit: plain widgets with no rendering. What the player would see
// change (a panel fading in or out, a sprite or label changed, a button switched) is printed as a line.
using System;
using UnityEngine;

public class UIPanel : MonoBehaviour
{
    public float alpha = 1;
    public Vector3 clipOffset;
}

public class UISprite : MonoBehaviour
{
    string _spriteName;
    public float fillAmount;

    public string spriteName
    {
        get { return _spriteName; }
        set
        {
            if (_spriteName != value)
                Console.WriteLine(name + " sprite " + value);
            _spriteName = value;
        }
    }
}

public class UILabel : MonoBehaviour
{
    string _text;

    public string text
    {
        get { return _text; }
        set
        {
            if (_text != value)
                Console.WriteLine(name + " reads \"" + value + "\"");
            _text = value;
        }
    }
}

public class UIButton : MonoBehaviour
{
    /// <summary>
    /// The button whose tap is being handled.
    /// </summary>
    public static UIButton current;
    bool _isEnabled = true;

    public bool isEnabled
    {
        get { return _isEnabled; }
        set
        {
            if (_isEnabled != value)
                Console.WriteLine(name + (value ? " enabled" : " disabled"));
            _isEnabled = value;
        }
    }
}

/// <summary>
/// Lays its children out in cells, maxPerLine to a row (0: a single row).
/// </summary>
public class UIGrid : MonoBehaviour
{
    public float cellWidth = 200;
    public float cellHeight = 200;
    public int maxPerLine;

    public void Reposition()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            int column = maxPerLine > 0 ? i % maxPerLine : i;
            int row = maxPerLine > 0 ? i / maxPerLine : 0;
            transform.GetChild(i).localPosition = new Vector3(column * cellWidth, -row * cellHeight, 0);
        }
    }
}

public class UIScrollView : MonoBehaviour
{
    /// <summary>
    /// Scrolls back to the start of the content.
    /// </summary>
    public void ResetPosition()
    {
        transform.localPosition = Vector3.zero;
        GetComponent<UIPanel>().clipOffset = Vector3.zero;
    }
}

/// <summary>
/// Sits on the grid of a scroll view; the view's panel is the grid's parent.
/// </summary>
public class UICenterOnChild : MonoBehaviour
{
    public delegate void OnCenterCallback(GameObject centeredObject);
    public OnCenterCallback onCenter;

    /// <summary>
    /// Centres on the child nearest to where the panel now looks.
    /// </summary>
    public void Recenter()
    {
        Vector3 at = transform.parent.GetComponent<UIPanel>().clipOffset;
        Transform nearest = null;
        float best = float.MaxValue;
        for (int i = 0; i < transform.childCount; i++)
        {
            Vector3 p = transform.GetChild(i).localPosition;
            float distance = (p.x - at.x) * (p.x - at.x) + (p.y - at.y) * (p.y - at.y);
            if (distance < best)
            {
                best = distance;
                nearest = transform.GetChild(i);
            }
        }
        if (nearest != null)
            CenterOn(nearest);
    }

    public void CenterOn(Transform target)
    {
        UIPanel panel = transform.parent.GetComponent<UIPanel>();
        panel.clipOffset = target.localPosition;
        panel.transform.localPosition = new Vector3(-target.localPosition.x, -target.localPosition.y, 0);
        Console.WriteLine(panel.name + " centred on page " + target.parent.children.IndexOf(target));
        if (onCenter != null)
            onCenter(target.gameObject);
    }
}

/// <summary>
/// Moves a value from where it is to a target over a duration, after a delay, in game time.
/// </summary>
public abstract class UITweener : MonoBehaviour
{
    float from, to, duration, delay, elapsed;
    bool running;

    protected abstract float value { get; set; }
    protected abstract string Change(bool up);

    protected static T Begin<T>(GameObject go, float duration, float to, float delay) where T : UITweener, new()
    {
        T tween = go.GetComponent<T>() ?? go.AddComponent<T>();
        tween.from = tween.value;
        tween.to = to;
        tween.duration = duration;
        tween.delay = delay;
        tween.elapsed = 0;
        tween.running = true;
        return tween;
    }

    public void Update()
    {
        if (!running)
            return;
        elapsed += Time.deltaTime;
        if (elapsed < delay)
            return;
        float f = duration > 0 ? Math.Min(1, (elapsed - delay) / duration) : 1;
        value = from + (to - from) * f;
        if (f >= 1)
        {
            running = false;
            if (from != to)
                Console.WriteLine(Change(to > from));
        }
    }
}

public class TweenAlpha : UITweener
{
    protected override float value
    {
        get { return GetComponent<UIPanel>().alpha; }
        set { GetComponent<UIPanel>().alpha = value; }
    }

    protected override string Change(bool up)
    {
        return name + (up ? " fades in" : " fades out");
    }

    public static TweenAlpha Begin(GameObject go, float duration, float alpha, float delay = 0f)
    {
        return Begin<TweenAlpha>(go, duration, alpha, delay);
    }
}

public class TweenFill : UITweener
{
    protected override float value
    {
        get { return GetComponent<UISprite>().fillAmount; }
        set { GetComponent<UISprite>().fillAmount = value; }
    }

    protected override string Change(bool up)
    {
        return name + " fills to " + GetComponent<UISprite>().fillAmount;
    }

    public static TweenFill Begin(GameObject go, float duration, float fill)
    {
        return Begin<TweenFill>(go, duration, fill, 0f);
    }
}
