// Stand-in for NGUI's layout and animation components (UIGrid, UIScrollView, UISpriteAnimation, TweenPosition): nothing is laid out or animated.
using UnityEngine;

public class UIGrid : MonoBehaviour
{
    public void Reposition()
    {
    }
}

public class UIScrollView : MonoBehaviour
{
    public void UpdatePosition()
    {
    }

    public void ResetPosition()
    {
    }

    public void UpdateScrollbars()
    {
    }
}

public class UISpriteAnimation : MonoBehaviour
{
    public string namePrefix = string.Empty;

    public bool isPlaying { get; private set; }

    public void Play()
    {
        isPlaying = true;
    }

    public void Pause()
    {
        isPlaying = false;
    }
}

public class TweenPosition : MonoBehaviour
{
}
