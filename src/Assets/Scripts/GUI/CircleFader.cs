/*
 * Drives a full-screen circular fade: a runtime material built from the configured shader is
 * placed on the required Image, and SetRadius pushes a radius into that material. The first
 * instance to wake registers itself as Loading.Loader.CircleFader. While the radius is below 1 the
 * scene's EventSystem is switched off, so UI input is blocked until the circle is fully open.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Assets.Scripts.GUI
{
    [RequireComponent(typeof(Image))]
    [RequireComponent(typeof(dfTweenColor))]
    public class CircleFader : MonoBehaviour
    {
        public static bool IsActive
        {
            get;
            set;
        }
        
        [SerializeField]
        private string _radiusPropertyName = "_Radius";
        [SerializeField]
        private Shader circleFaderMaterialShader;

        [SerializeField]
        private Image _image;
        [SerializeField]
        private EventSystem _eventSystem;

        private Material circleFaderMaterial;
        private float _currentRadius;

        void Awake()
        {
            // Only the first instance to wake is registered; later instances leave the existing
            // reference in place.
            if (!Loading.Loader.CircleFader)
            {
                Loading.Loader.CircleFader = this;
            }
            
            _currentRadius = 0.0f;
            _image.preserveAspect = true;
            IsActive = false;
        }

        // Use this for initialization
        void Start()
        {
            if (!_eventSystem)
            {
                _eventSystem = FindObjectOfType<EventSystem>();
            }

            // The material is made here rather than in Awake so that SetRadius can create it on
            // demand if it is called before Start.
            if (!circleFaderMaterial)
            {
                circleFaderMaterial = new Material(circleFaderMaterialShader);
                circleFaderMaterial.SetFloat("_Shape", 100.0f);
                _image.material = circleFaderMaterial;
            }
        }

        void OnDestroy()
        {
            // The material was made with new Material, so it has to be destroyed explicitly.
            Destroy(circleFaderMaterial);
            circleFaderMaterial = null;
        }

        public void SetRadius(float radius)
        {
            _currentRadius = radius;

            // A call that arrives before Start has run builds the material first.
            if (!circleFaderMaterial)
            {
                Start();
            }
            
            circleFaderMaterial.SetFloat(_radiusPropertyName, radius);
            _image.material.SetFloat(_radiusPropertyName, radius);

            if (_eventSystem)
            {
                // For example, radius 0.5 disables input and radius 1.0 enables it again.
                _eventSystem.enabled = (radius >= 1.0f);
            }
        }

        public bool IsFadeOut
        {
            // This is true when the last radius set is 0 or negative. It is also true before any
            // SetRadius call, because Awake sets the radius to 0.
            get { return _currentRadius <= 0.0f; }
        }

        public void SetCircleFaderActive(bool active)
        {
            _image.enabled = active;
        }
    }
}
