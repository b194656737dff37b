// Stand-in for NGUI (Tasharen's UI plug-in): UITweener and TweenPosition, TweenRotation, TweenScale, TweenColor (play-once tweens driven by Update).
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
    public float delay = 0f;
    public float duration = 1f;

    float mFactor;
    bool mStarted;
    float mStartTime;

    // Back to the start: factor 0, the `from` value applied, the delay counted again.
    public void ResetToBeginning()
    {
        mStarted = false;
        mFactor = 0f;
        OnUpdate(0f);
    }

    public void PlayForward()
    {
        if (!enabled)
        {
            enabled = true;
            mStarted = false;
        }
    }

    protected virtual void Update()
    {
        if (!mStarted)
        {
            mStarted = true;
            mStartTime = Time.time + delay;
        }
        if (Time.time < mStartTime) return;

        mFactor += duration > 0f ? Time.deltaTime / duration : 1f;
        if (mFactor >= 0.9999f)   // a small margin for the float sum of frame times
        {
            mFactor = 1f;
            OnUpdate(1f);
            enabled = false;   // a play-once tween stops when it reaches `to`
            return;
        }
        OnUpdate(mFactor);
    }

    protected abstract void OnUpdate(float factor);

    protected static float Lerp(float a, float b, float t) { return a + (b - a) * t; }
    protected static Vector3 Lerp(Vector3 a, Vector3 b, float t) { return new Vector3(Lerp(a.x, b.x, t), Lerp(a.y, b.y, t), Lerp(a.z, b.z, t)); }
}

public class TweenPosition : UITweener
{
    public Vector3 from;
    public Vector3 to;

    protected override void OnUpdate(float factor) { transform.localPosition = Lerp(from, to, factor); }
}

public class TweenRotation : UITweener
{
    public Vector3 from;   // euler angles
    public Vector3 to;

    protected override void OnUpdate(float factor) { transform.localRotation = Quaternion.Euler(Lerp(from, to, factor)); }
}

public class TweenScale : UITweener
{
    public Vector3 from = Vector3.one;
    public Vector3 to = Vector3.one;

    protected override void OnUpdate(float factor) { transform.localScale = Lerp(from, to, factor); }
}

public class TweenColor : UITweener
{
    public Color from = Color.white;
    public Color to = Color.white;

    // Colours the UIWidget on the same object, else its SpriteRenderer.
    protected override void OnUpdate(float factor)
    {
        Color c = new Color(Lerp(from.r, to.r, factor), Lerp(from.g, to.g, factor), Lerp(from.b, to.b, factor), Lerp(from.a, to.a, factor));
        UIWidget widget = GetComponent<UIWidget>();
        if (widget != null) { widget.color = c; return; }
        SpriteRenderer sprite = GetComponent<SpriteRenderer>();
        if (sprite != null) sprite.color = c;
    }
}
