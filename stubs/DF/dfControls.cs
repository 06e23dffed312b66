// Stand-in for the Daikon Forge GUI asset: controls, the GUI manager, input manager, atlas, data proxy and binding.
// GUI coordinates: one world unit is one GUI pixel, y grows downwards (Position is transform.position
// with y flipped, RelativePosition the same for localPosition). The host clicks a control with DoClick()
// and drags a slider with DoDrag().
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;

public delegate void dfMouseEventHandler(dfControl control, dfMouseEventArgs mouseEvent);
public delegate void PropertyChangedEventHandler<T>(dfControl control, T value);

public class dfMouseEventArgs { }

public abstract class dfControl : MonoBehaviour
{
    private bool _visible = true;

    public event dfMouseEventHandler Click;

    public float Opacity { get; set; } = 1f;
    public string Tooltip { get; set; }
    public object Tag { get; set; }
    public Vector2 Size { get; set; }

    // Visible when it and every parent control are visible.
    public bool IsVisible
    {
        get { return _visible && (Parent == null || Parent.IsVisible); }
        set { _visible = value; }
    }

    public void Show() { IsVisible = true; }
    public void Hide() { IsVisible = false; }

    public float Width
    {
        get { return Size.x; }
        set { Size = new Vector2(value, Size.y); }
    }

    public float Height
    {
        get { return Size.y; }
        set { Size = new Vector2(Size.x, value); }
    }

    public Vector3 Position
    {
        get { return Flip(transform.position); }
        set { transform.position = Flip(value); }
    }

    public Vector3 RelativePosition
    {
        get { return Flip(transform.localPosition); }
        set { transform.localPosition = Flip(value); }
    }

    private static Vector3 Flip(Vector3 v) { return new Vector3(v.x, -v.y, v.z); }

    public dfControl Parent
    {
        get { return transform.parent == null ? null : transform.parent.GetComponent<dfControl>(); }
    }

    public IList<dfControl> Controls
    {
        get
        {
            var list = new List<dfControl>();
            for (var i = 0; i < transform.childCount; i++)
            {
                var child = transform.GetChild(i).GetComponent<dfControl>();
                if (child != null) list.Add(child);
            }
            return list;
        }
    }

    // Depth-first among the descendants.
    public dfControl Find(string Name)
    {
        foreach (var child in Controls)
        {
            if (child.name == Name) return child;
            var found = child.Find(Name);
            if (found != null) return found;
        }
        return null;
    }

    public dfGUIManager GetManager()
    {
        for (var t = transform; t != null; t = t.parent)
        {
            var manager = t.GetComponent<dfGUIManager>();
            if (manager != null) return manager;
        }
        return FindObjectOfType<dfGUIManager>();
    }

    // Where the ray meets this control's plane, relative to its top-left corner.
    public Vector2 GetHitPosition(Ray ray)
    {
        var p = transform.position;
        var d = ray.direction;
        var hit = ray.origin + d * (d.z != 0 ? (p.z - ray.origin.z) / d.z : 0f);
        return new Vector2(hit.x - p.x, p.y - hit.y);
    }

    // Last among its siblings is drawn on top.
    public void BringToFront()
    {
        if (transform.parent != null) transform.SetParent(transform.parent, false);
    }

    // No anchoring is modelled, so there is no layout to recompute.
    public void ResetLayout() { }

    // A click as the input manager delivers it (see TakesInput). Returns whether it was delivered.
    public bool DoClick()
    {
        if (!TakesInput()) return false;
        if (Click != null) Click(this, new dfMouseEventArgs());
        return true;
    }

    // Input reaches only a visible, enabled control while the dfInputManager beside its GUI
    // manager (if any) is enabled.
    protected bool TakesInput()
    {
        if (!isActiveAndEnabled || !IsVisible) return false;
        var manager = GetManager();
        var input = manager != null ? manager.GetComponent<dfInputManager>() : null;
        return input == null || input.enabled;
    }
}

public class dfPanel : dfControl { }

public class dfButton : dfControl { }

public class dfLabel : dfControl
{
    public string Text { get; set; }
}

public class dfRichTextLabel : dfControl
{
    public string Text { get; set; }
    public int FontSize { get; set; } = 16;
    public Vector2 ScrollPosition { get; private set; }

    // Estimated: lines (split at <br> and newlines, wrapped at half a font size per character when
    // the label has a width) times the font size.
    public Vector2 ContentSize
    {
        get
        {
            var lines = 0;
            if (!string.IsNullOrEmpty(Text))
            {
                foreach (var line in Regex.Split(Text, @"<br\s*/?>|\n", RegexOptions.IgnoreCase))
                {
                    var chars = Regex.Replace(line, "<[^>]*>", string.Empty).Length;
                    lines += Width > 0 ? Math.Max(1, (int)Math.Ceiling(chars * FontSize * 0.5f / Width)) : 1;
                }
            }
            return new Vector2(Width, lines * FontSize);
        }
    }

    public void ForceScrollPosition(Vector2 position) { ScrollPosition = position; }
    public void ScrollToTop() { ScrollPosition = Vector2.zero; }
    public void ScrollToBottom() { ScrollPosition = new Vector2(0f, Math.Max(0f, ContentSize.y - Height)); }
}

public class dfSprite : dfControl
{
    public dfAtlas Atlas { get; set; }
    public string SpriteName { get; set; }
    public float FillAmount { get; set; } = 1f;
}

public class dfSlider : dfControl
{
    private float _value;

    public float MinValue { get; set; } = 0f;
    public float MaxValue { get; set; } = 1f;

    public event PropertyChangedEventHandler<float> ValueChanged;

    // Setting a different value raises ValueChanged.
    public float Value
    {
        get { return _value; }
        set
        {
            value = Mathf.Clamp(value, MinValue, MaxValue);
            if (value == _value) return;
            _value = value;
            OnValueChanged();
        }
    }

    public void OnValueChanged()
    {
        if (ValueChanged != null) ValueChanged(this, _value);
    }

    // A drag as the input manager delivers it: the value moves by the drag to the right over Width.
    public bool DoDrag(Vector2 delta)
    {
        if (!TakesInput() || Width <= 0f) return false;
        Value += delta.x / Width * (MaxValue - MinValue);
        return true;
    }
}

public class dfAtlas : MonoBehaviour
{
    public Material Material { get; private set; }

    public void CreateMaterial()
    {
        if (Material == null) Material = new Material((Shader)null) { name = name };
    }

    public void UnloadAssets()
    {
        if (Material != null) Destroy(Material);
        Material = null;
    }
}

// Screen pixels (origin bottom-left) map to GUI pixels (origin top-left) scaled to FixedHeight.
public class dfGUIManager : MonoBehaviour
{
    public int FixedHeight = 900;

    private float Scale { get { return (float)FixedHeight / Screen.height; } }

    public Vector2 GetScreenSize()
    {
        return new Vector2(Screen.width * Scale, FixedHeight);
    }

    public Vector2 ScreenToGui(Vector2 position)
    {
        return new Vector2(position.x * Scale, (Screen.height - position.y) * Scale);
    }
}

// Its enabled flag gates the clicks delivered to the controls of the GUI manager beside it.
public class dfInputManager : MonoBehaviour { }

public class dfDataObjectProxy : MonoBehaviour
{
    public object Data { get; set; }
}

// Each frame copies the member SourceMember of DataSource (of the object a dfDataObjectProxy
// holds) to the member TargetMember of DataTarget, when its value has changed.
public class dfPropertyBinding : MonoBehaviour
{
    private const BindingFlags Members = BindingFlags.Public | BindingFlags.Instance;

    public Component DataSource;
    public string SourceMember;
    public Component DataTarget;
    public string TargetMember;

    private object _last;

    private void Update()
    {
        var proxy = DataSource as dfDataObjectProxy;
        var source = proxy != null ? proxy.Data : DataSource;
        if (source == null || DataTarget == null) return;
        var value = source.GetType().InvokeMember(SourceMember, Members | BindingFlags.GetField | BindingFlags.GetProperty, null, source, null);
        if (value == null || value.Equals(_last)) return;
        _last = value;
        DataTarget.GetType().InvokeMember(TargetMember, Members | BindingFlags.SetField | BindingFlags.SetProperty, null, DataTarget, new[] { value });
    }
}
