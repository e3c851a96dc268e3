// Stand-in for UnityEngine.Rendering (Volume, VolumeProfile, VolumeComponent, volume parameters),
// UnityEngine.Rendering.Universal (Light2D, Bloom, ColorAdjustments) and UnityEngine.VFX (VisualEffect): plain state.
using System;
using System.Collections.Generic;

namespace UnityEngine.Rendering
{
    public abstract class VolumeParameter
    {
        public bool overrideState { get; set; }
    }

    public class VolumeParameter<T> : VolumeParameter
    {
        protected T m_Value;
        public VolumeParameter(T value, bool overrideState = false) { m_Value = value; this.overrideState = overrideState; }
        public virtual T value { get => m_Value; set => m_Value = value; }
        public void Override(T x) { overrideState = true; value = x; }
        public static implicit operator T(VolumeParameter<T> p) => p.value;
    }

    public class FloatParameter : VolumeParameter<float>
    {
        public FloatParameter(float value, bool overrideState = false) : base(value, overrideState) { }
    }

    public class MinFloatParameter : FloatParameter
    {
        public float min;
        public MinFloatParameter(float value, float min, bool overrideState = false) : base(value, overrideState) { this.min = min; }
        public override float value { get => m_Value; set => m_Value = Math.Max(value, min); }
    }

    public class VolumeComponent : ScriptableObject
    {
        public bool active = true;
    }

    public sealed class VolumeProfile : ScriptableObject
    {
        public List<VolumeComponent> components = new List<VolumeComponent>();

        /// <summary>
        /// The overrides argument is ignored, so the new component's parameters keep their own
        /// overrideState; Unity sets the overrideState of every parameter to this value.
        /// </summary>
        public T Add<T>(bool overrides = false) where T : VolumeComponent
        {
            if (components.Exists(c => c.GetType() == typeof(T))) throw new InvalidOperationException("Component already exists in the volume");
            var c = CreateInstance<T>();
            components.Add(c);
            return c;
        }

        public bool TryGet<T>(out T component) where T : VolumeComponent
        {
            component = (T)components.Find(c => c.GetType() == typeof(T));
            return component != null;
        }
    }

    public class Volume : MonoBehaviour
    {
        [NonSerialized] VolumeProfile m_Profile;
        public VolumeProfile sharedProfile;

        // Like Unity: the first read gives this volume its own copy of sharedProfile (or a new empty profile).
        public VolumeProfile profile
        {
            get
            {
                if (m_Profile is null)
                {
                    m_Profile = ScriptableObject.CreateInstance<VolumeProfile>();
                    if (sharedProfile != null)
                        foreach (var c in sharedProfile.components) m_Profile.components.Add(Instantiate(c));
                }
                return m_Profile;
            }
            set => m_Profile = value;
        }
    }
}

namespace UnityEngine.Rendering.Universal
{
    public sealed class Light2D : MonoBehaviour
    {
        public Color color { get; set; } = Color.white;
        public float intensity { get; set; } = 1f;
    }

    public sealed class Bloom : VolumeComponent
    {
        public MinFloatParameter intensity = new MinFloatParameter(0f, 0f);
    }

    public sealed class ColorAdjustments : VolumeComponent
    {
        public FloatParameter postExposure = new FloatParameter(0f);
    }
}

namespace UnityEngine.VFX
{
    public class VisualEffectAsset : Object { }

    public sealed class VisualEffect : Behaviour
    {
        public VisualEffectAsset visualEffectAsset { get; set; }
    }
}
