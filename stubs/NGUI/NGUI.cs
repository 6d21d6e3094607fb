// Stand-in for the NGUI interface plug-in: widgets keep their values (nothing is drawn), tweens
// land on their end value at once.
using System.Collections.Generic;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    public float alpha = 1f;
    public Color color = Color.white;
    public int width = 100;
    public int height = 100;
}

public class UILabel : UIWidget
{
    public string text = string.Empty;
}

public class UISprite : UIWidget
{
    public string spriteName = string.Empty;
}

public class UITexture : UIWidget
{
    public Texture mainTexture;
}

public class UIButton : MonoBehaviour
{
    public Color defaultColor = Color.white;
    public Color hover = Color.white;
    public Color pressed = Color.white;
}

public class UIAtlas : MonoBehaviour
{
}

public class UIFont : MonoBehaviour
{
}

public static class NGUITools
{
    public static void SetActive(GameObject go, bool state)
    {
        if (go != null)
        {
            go.SetActive(state);
        }
    }
}

public class BetterList<T>
{
    private readonly List<T> _items = new List<T>();

    /// <summary>
    /// This size is read-only, unlike the writable size field of NGUI's BetterList, and no buffer
    /// array is exposed.
    /// </summary>
    public int size
    {
        get { return _items.Count; }
    }

    public T this[int index]
    {
        get { return _items[index]; }
        set { _items[index] = value; }
    }

    public void Add(T item)
    {
        _items.Add(item);
    }

    public void Clear()
    {
        _items.Clear();
    }

    public T[] ToArray()
    {
        return _items.ToArray();
    }
}

public static class TweenWidth
{
    public static void Begin(UIWidget widget, float duration, int width)
    {
        widget.width = width;
    }
}

public static class TweenHeight
{
    public static void Begin(UIWidget widget, float duration, int height)
    {
        widget.height = height;
    }
}

public static class TweenAlpha
{
    public static void Begin(GameObject go, float duration, float alpha)
    {
        // Only a UIWidget on go itself is set here, whereas NGUI's TweenAlpha can also fade a
        // UIPanel.
        UIWidget widget = go.GetComponent<UIWidget>();
        if (widget != null)
        {
            widget.alpha = alpha;
        }
    }
}
