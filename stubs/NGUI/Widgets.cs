// Stand-in for NGUI's widgets (UIWidget, UILabel, UISprite): state only, nothing is drawn.
using System;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    public enum AspectRatioSource
    {
        Free,
        BasedOnWidth,
        BasedOnHeight,
    }

    [Serializable]
    public class AnchorPoint
    {
        public int absolute;
    }

    public Color color = Color.white;
    public int width = 100;
    public int height = 100;
    public AspectRatioSource keepAspectRatio = AspectRatioSource.Free;
    public AnchorPoint topAnchor = new AnchorPoint();

    public float alpha
    {
        get { return color.a; }
        set { color.a = value; }
    }

    void Start()
    {
        OnStart();
    }

    protected virtual void OnStart()
    {
    }

    /// <summary>
    /// Empty in this stub; NGUI's UIWidget.UpdateAnchors recomputes the widget's position and size
    /// from its anchors.
    /// </summary>
    public void UpdateAnchors()
    {
    }
}

public class UILabel : UIWidget
{
    public string text = string.Empty;
}

public class UISprite : UIWidget
{
    public string spriteName = string.Empty;
    public float fillAmount = 1f;

    /// <summary>
    /// Does nothing in this stub; NGUI's MakePixelPerfect resizes the sprite to the pixel size of
    /// its atlas sprite.
    /// </summary>
    public void MakePixelPerfect()
    {
    }
}
