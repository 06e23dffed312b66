// Stand-in for the Daikon Forge GUI asset: tweens and the tween event binding.
// A tween plays for Length seconds of game time (advanced in Update); a typed tween drives the
// member PropertyName of Target from StartValue to EndValue meanwhile.
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using UnityEngine;

public class dfTweenPlayableBase : MonoBehaviour
{
    public float Length = 1f;

    private float _elapsed;

    public bool IsPlaying { get; private set; }

    public virtual void Play()
    {
        _elapsed = 0f;
        IsPlaying = true;
        Apply(0f);
    }

    public virtual void Stop()
    {
        IsPlaying = false;
    }

    public virtual void Reset()
    {
        IsPlaying = false;
        _elapsed = 0f;
        Apply(0f);
    }

    protected virtual void Apply(float t) { }

    private void Update()
    {
        if (!IsPlaying) return;
        _elapsed += Time.deltaTime;
        // Apply receives a linear fraction of elapsed game time, from 0 to 1, and the tween stops
        // once that reaches 1. This stub has no easing curve, looping, ping-pong or start delay,
        // unlike Daikon Forge tweens, which offer these options. For example, with Length 2, 0.5
        // seconds in gives 0.25.
        Apply(Length > 0f ? Mathf.Clamp01(_elapsed / Length) : 1f);
        if (_elapsed >= Length) IsPlaying = false;
    }
}

public abstract class dfTweenComponent<T> : dfTweenPlayableBase
{
    public Component Target;
    public string PropertyName;
    public T StartValue;
    public T EndValue;

    protected abstract T Lerp(T a, T b, float t);

    protected override void Apply(float t)
    {
        if (Target == null || string.IsNullOrEmpty(PropertyName)) return;
        object value = Lerp(StartValue, EndValue, t);
        var type = Target.GetType();
        var property = type.GetProperty(PropertyName);
        if (property != null) property.SetValue(Target, value);
        else type.GetField(PropertyName).SetValue(Target, value);
    }
}

public class dfTweenFloat : dfTweenComponent<float>
{
    protected override float Lerp(float a, float b, float t) { return a + (b - a) * t; }
}

public class dfTweenVector3 : dfTweenComponent<Vector3>
{
    protected override Vector3 Lerp(Vector3 a, Vector3 b, float t) { return a + (b - a) * t; }
}

public class dfTweenColor : dfTweenComponent<Color>
{
    protected override Color Lerp(Color a, Color b, float t)
    {
        return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
    }
}

// Plays Tween whenever EventSource raises its public event named StartEvent (any void delegate type).
// Bound on Start when set up beforehand; Bind() again rebinds after the fields change.
public class dfTweenEventBinding : MonoBehaviour
{
    public Component EventSource;
    public string StartEvent;
    public Component Tween;

    private EventInfo _event;
    private object _source;
    private Delegate _handler;

    private void Start()
    {
        if (_handler == null && EventSource != null && !string.IsNullOrEmpty(StartEvent)) Bind();
    }

    public void Bind()
    {
        Unbind();
        var info = EventSource.GetType().GetEvent(StartEvent);
        if (info == null)
        {
            Debug.LogError(string.Format("dfTweenEventBinding: {0} has no event {1}", EventSource.GetType().Name, StartEvent));
            return;
        }
        var parameters = info.EventHandlerType.GetMethod("Invoke").GetParameters()
            .Select(p => Expression.Parameter(p.ParameterType, p.Name)).ToArray();
        var play = Expression.Call(Expression.Constant(this), typeof(dfTweenEventBinding).GetMethod("PlayTween", BindingFlags.NonPublic | BindingFlags.Instance));
        _handler = Expression.Lambda(info.EventHandlerType, play, parameters).Compile();
        info.AddEventHandler(EventSource, _handler);
        _event = info;
        _source = EventSource;
    }

    private void Unbind()
    {
        if (_handler != null) _event.RemoveEventHandler(_source, _handler);
        _handler = null;
    }

    private void PlayTween()
    {
        var tween = Tween as dfTweenPlayableBase;
        if (tween != null) tween.Play();
    }
}
