// Stand-in for NGUI (outside UI library, not available): UIRect, UIWidget, UILabel, UISprite, UITexture, UIPanel, UIRoot,
// UISpriteAnimation and the blank placeholder atlas (UISpriteData). Nothing is drawn; widgets keep their values.
// For the host: UIRect.finalAlpha is the alpha of itself times its parent widgets and panels; UIWidget.isVisible is true
// when the widget is enabled, active in the hierarchy and its finalAlpha is above zero.
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
    public class AnchorPoint
    {
        public Transform target;
        public float relative;
        public int absolute;

        public AnchorPoint(float relative) { this.relative = relative; }

        public void Set(float relative, float absolute)
        {
            this.relative = relative;
            this.absolute = Mathf.FloorToInt(absolute + 0.5f);
        }
    }

    public AnchorPoint leftAnchor = new AnchorPoint(0f);
    public AnchorPoint rightAnchor = new AnchorPoint(1f);
    public AnchorPoint bottomAnchor = new AnchorPoint(0f);
    public AnchorPoint topAnchor = new AnchorPoint(1f);

    public GameObject cachedGameObject { get { return gameObject; } }
    public Transform cachedTransform { get { return transform; } }

    public abstract float alpha { get; set; }

    public float finalAlpha
    {
        get
        {
            UIRect Parent = transform.parent != null ? transform.parent.GetComponentInParent<UIRect>() : null;
            return Parent != null ? alpha * Parent.finalAlpha : alpha;
        }
    }

    // Relative anchors on all four sides, zero pixel offsets
    public void SetAnchor(GameObject go, float left, float bottom, float right, float top)
    {
        Transform t = go != null ? go.transform : null;
        leftAnchor.target = rightAnchor.target = bottomAnchor.target = topAnchor.target = t;
        leftAnchor.Set(left, 0);
        bottomAnchor.Set(bottom, 0);
        rightAnchor.Set(right, 0);
        topAnchor.Set(top, 0);
    }

    public virtual void ResetAndUpdateAnchors() { }
}

public class UIWidget : UIRect
{
    public Color color = Color.white;
    public int width = 100;
    public int height = 100;
    public int depth;
    public float aspectRatio = 1f;

    public override float alpha
    {
        get { return color.a; }
        set { color.a = value; }
    }

    public bool isVisible
    {
        get { return enabled && gameObject.activeInHierarchy && finalAlpha > 0.001f; }
    }

    // Size follows the anchors when both sides of an axis target the same widget
    public override void ResetAndUpdateAnchors()
    {
        UIWidget h = AnchorWidget(leftAnchor, rightAnchor), v = AnchorWidget(bottomAnchor, topAnchor);
        if (h != null) width = Mathf.RoundToInt((rightAnchor.relative - leftAnchor.relative) * h.width) + rightAnchor.absolute - leftAnchor.absolute;
        if (v != null) height = Mathf.RoundToInt((topAnchor.relative - bottomAnchor.relative) * v.height) + topAnchor.absolute - bottomAnchor.absolute;
    }

    static UIWidget AnchorWidget(AnchorPoint a, AnchorPoint b)
    {
        return a.target != null && a.target == b.target ? a.target.GetComponent<UIWidget>() : null;
    }

    public void ResizeCollider()
    {
        BoxCollider Box = GetComponent<BoxCollider>();
        if (Box != null) Box.size = new Vector3(width, height, Box.size.z);
    }
}

public class UILabel : UIWidget
{
    // BBCode is kept as written
    public string text = "";
}

// Blank placeholder atlas: every name asked for has a sprite the size of the widget, no padding
public class UISpriteData
{
    public string name;
    public int width, height;
    public int paddingLeft, paddingRight, paddingTop, paddingBottom;
}

public class UISprite : UIWidget
{
    public string spriteName = "";
    public float fillAmount = 1f;
    public Material material;

    public UISpriteData GetAtlasSprite()
    {
        return new UISpriteData { name = spriteName, width = width, height = height };
    }

    // The blank atlas sprite is the widget's own size, so there is nothing to resize
    public void MakePixelPerfect() { }
}

public class UITexture : UIWidget
{
    public Texture mainTexture;
}

public class UIPanel : UIRect
{
    float mAlpha = 1f;

    public override float alpha
    {
        get { return mAlpha; }
        set { mAlpha = Mathf.Clamp01(value); }
    }

    public void Refresh() { }
    public void RebuildAllDrawCalls() { }
}

public class UIRoot : MonoBehaviour { }

// The blank atlas lists one frame for a prefix: the prefix's own name
public class UISpriteAnimation : MonoBehaviour
{
    public string namePrefix = "";

    public void Play()
    {
        UISprite Sprite = GetComponent<UISprite>();
        if (Sprite != null) Sprite.spriteName = namePrefix;
    }
}
