// Stand-in for the Unity engine: cameras, materials, blank sprites, animators and particle systems.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Ray
    {
        public Vector3 origin { get; set; }
        public Vector3 direction { get; set; }

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction.normalized;
        }
    }

    public sealed class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;

        public float aspect
        {
            get { return (float)Screen.width / Screen.height; }
        }

        // The first enabled camera (objects carry no tags here).
        public static Camera main
        {
            get
            {
                foreach (var cam in FindObjectsOfType<Camera>())
                    if (cam.enabled) return cam;
                return null;
            }
        }

        // A perspective ray from the camera through a screen point (pixels, origin bottom-left).
        public Ray ScreenPointToRay(Vector3 pos)
        {
            var t = transform;
            var h = (float)System.Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            var x = (2f * pos.x / Screen.width - 1f) * h * aspect;
            var y = (2f * pos.y / Screen.height - 1f) * h;
            // The ray starts at the camera position here; Unity starts it on the near clip plane.
            return new Ray(t.position, t.forward + t.right * x + t.up * y);
        }
    }

    public sealed class Shader : Object
    {
        public static Shader Find(string name)
        {
            // Any name gives a new shader here; Unity's Shader.Find returns null when no shader
            // has that name.
            return new Shader { name = name };
        }
    }

    public class Material : Object
    {
        readonly Dictionary<string, float> _floats = new Dictionary<string, float>();

        public Shader shader { get; set; }
        public Color color { get; set; } = new Color(1f, 1f, 1f, 1f);

        public Material(Shader shader)
        {
            this.shader = shader;
            name = shader == null ? "" : shader.name;
        }

        public void SetFloat(string name, float value) { _floats[name] = value; }

        public float GetFloat(string name)
        {
            float value;
            return _floats.TryGetValue(name, out value) ? value : 0f;
        }
    }

    public sealed class Sprite : Object
    {
        public Sprite() { }
        public Sprite(string name) { this.name = name; }
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, bool> _bools = new Dictionary<string, bool>();

        public void SetBool(string name, bool value) { _bools[name] = value; }

        public bool GetBool(string name)
        {
            bool value;
            return _bools.TryGetValue(name, out value) && value;
        }
    }

    public sealed class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public bool loop { get; set; }
        public bool enableEmission { get; set; } = true;

        public void Play() { Play(true); }

        public void Play(bool withChildren)
        {
            isPlaying = true;
            if (withChildren) ForChildren(ps => ps.Play(true));
        }

        public void Stop() { Stop(true); }

        public void Stop(bool withChildren)
        {
            isPlaying = false;
            if (withChildren) ForChildren(ps => ps.Stop(true));
        }

        void ForChildren(System.Action<ParticleSystem> action)
        {
            for (var i = 0; i < transform.childCount; i++)
            {
                var ps = transform.GetChild(i).GetComponent<ParticleSystem>();
                if (ps != null) action(ps);
            }
        }
    }
}

namespace UnityEngine.U2D
{
    public class SpriteAtlas : Object
    {
        public Sprite GetSprite(string name)
        {
            // Any name gives a new blank sprite here; Unity's GetSprite returns null when the
            // atlas has no sprite by that name.
            return new Sprite(name);
        }
    }
}
