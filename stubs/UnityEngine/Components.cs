// A plain stand-in for the Unity engine's camera, renderers, animator, audio and particle
// systems. Nothing is drawn or heard: each keeps the values that the game sets and does the
// plain part of its work (projection, animation events, playback time). Nothing here is Unity's
// own code.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    // An orthographic camera looking along z.
    public class Camera : Behaviour
    {
        public float orthographicSize = 5;

        public static Camera main => Engine.All<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera"));
        /// <summary>
        /// Read-only here and always the screen's ratio; in Unity aspect can also be set.
        /// </summary>
        public float aspect => (float)Screen.width / Screen.height;
        public Rect pixelRect => new Rect(0, 0, Screen.width, Screen.height);

        /// <summary>
        /// Always an orthographic projection that ignores the camera's rotation, unlike Unity,
        /// which uses the camera's full transform and its projection mode.
        /// </summary>
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 eye = transform.position;
            return new Vector3((position.x - eye.x) / (2 * orthographicSize * aspect) + 0.5f, (position.y - eye.y) / (2 * orthographicSize) + 0.5f, position.z - eye.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            Vector3 eye = transform.position;
            return new Vector3(eye.x + (position.x - 0.5f) * 2 * orthographicSize * aspect, eye.y + (position.y - 0.5f) * 2 * orthographicSize, eye.z + position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 viewport = WorldToViewportPoint(position);
            return new Vector3(viewport.x * Screen.width, viewport.y * Screen.height, viewport.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position) =>
            ViewportToWorldPoint(new Vector3(position.x / Screen.width, position.y / Screen.height, position.z));
    }

    public class Sprite : Object { }

    public class Material : Object
    {
        public Vector2 mainTextureScale = new Vector2(1, 1);
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public string sortingLayerName = "Default";
        public int sortingOrder;
        public Material[] materials = { new Material() };
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public Vector2 size = new Vector2(1, 1);

        public Bounds bounds => new Bounds(transform.position, Vector3.Scale(size, transform.lossyScale));
    }

    public struct GradientColorKey
    {
        public Color color;
        public float time;
    }

    public struct GradientAlphaKey
    {
        public float alpha, time;
    }

    public class Gradient
    {
        public GradientColorKey[] colorKeys = new GradientColorKey[0];
        public GradientAlphaKey[] alphaKeys = new GradientAlphaKey[0];

        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            this.colorKeys = colorKeys;
            this.alphaKeys = alphaKeys;
        }
    }

    public class LineRenderer : Renderer
    {
        private Vector3[] _positions = new Vector3[0];

        public Color startColor = Color.white, endColor = Color.white;
        public float startWidth = 1;
        public Gradient colorGradient = new Gradient();

        public int positionCount { get => _positions.Length; set => Array.Resize(ref _positions, value); }
        public void SetPosition(int index, Vector3 position) => _positions[index] = position;
        public Vector3 GetPosition(int index) => _positions[index];
        public void SetPositions(Vector3[] positions) => Array.Copy(positions, _positions, Math.Min(positions.Length, _positions.Length));
    }

    public class Animator : Behaviour
    {
        internal static readonly List<(Animator animator, string parameter, string method, float time)> events = new List<(Animator, string, string, float)>();

        private readonly List<(string parameter, int value, string method, float delay)> _eventSettings = new List<(string, int, string, float)>();
        private readonly Dictionary<string, object> _parameters = new Dictionary<string, object>();

        /// <summary>
        /// Here the current values by name; Unity's parameters gives AnimatorControllerParameter
        /// definitions instead.
        /// </summary>
        public IReadOnlyDictionary<string, object> parameters => _parameters;

        // The host's stand-in for the animator controller's animation events: when the parameter
        // is set to the value, the method is called on this object after the delay (scaled time).
        public void AddEvent(string parameter, int value, string method, float delay) => _eventSettings.Add((parameter, value, method, delay));

        public void SetInteger(string name, int value)
        {
            if (Equals(_parameters.GetValueOrDefault(name), value))
                return;
            _parameters[name] = value;
            // Leaving a state drops the events of the animation that was playing.
            events.RemoveAll(e => e.animator == this && e.parameter == name);
            if (enabled)
                foreach (var setting in _eventSettings.Where(s => s.parameter == name && s.value == value))
                    events.Add((this, name, setting.method, Time.time + setting.delay));
        }

        public void SetBool(string name, bool value) => _parameters[name] = value;

        internal static void RunEvents()
        {
            foreach (var e in events.Where(e => e.time <= Time.time).ToList())
            {
                events.Remove(e);
                if (e.animator)
                    Engine.SendMessage(e.animator.gameObject, e.method);
            }
        }
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }

        /// <summary>
        /// channels and stream are ignored and no sample data is made; the length is samples over
        /// frequency, as in Unity.
        /// </summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, length = (float)lengthSamples / frequency };
    }

    // Plays nothing; its time runs while it plays and stops at the clip's end.
    public class AudioSource : Behaviour
    {
        private bool _paused;

        public AudioClip clip;
        public bool playOnAwake = true;
        public float volume = 1, pitch = 1, time;
        public bool isPlaying { get; private set; }

        public void Play()
        {
            time = 0;
            _paused = false;
            isPlaying = clip != null;
        }

        public void Pause()
        {
            _paused = isPlaying;
            isPlaying = false;
        }

        public void UnPause()
        {
            isPlaying |= _paused;
            _paused = false;
        }

        public void Stop()
        {
            time = 0;
            isPlaying = _paused = false;
        }

        internal void Advance(float deltaTime)
        {
            if (!isPlaying)
                return;
            time = Math.Min(clip.length, time + deltaTime * pitch);
            isPlaying = time < clip.length;
        }
    }

    // Emits nothing; keeps its settings and playback time.
    public class ParticleSystem : Component
    {
        private float _startSize = 1, _startSpeed = 5, _startLifetime = 5, _radius = 1, _radiusSpread;
        private Burst[] _bursts = { new Burst { count = 30 } };

        public float time;
        public bool isPlaying { get; private set; }

        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
        public void Clear() => time = 0;
        /// <summary>
        /// withChildren is ignored; in Unity it also simulates child particle systems.
        /// </summary>
        public void Simulate(float t, bool withChildren, bool restart) => time = (restart ? 0 : time) + t;

        public MainModule main => new MainModule(this);
        public EmissionModule emission => new EmissionModule(this);
        public ShapeModule shape => new ShapeModule(this);

        public struct Burst
        {
            public float count;
        }

        public struct MainModule
        {
            private readonly ParticleSystem _system;
            internal MainModule(ParticleSystem system) { _system = system; }
            public float startSizeMultiplier { get => _system._startSize; set => _system._startSize = value; }
            public float startSpeedMultiplier { get => _system._startSpeed; set => _system._startSpeed = value; }
            public float startLifetimeMultiplier { get => _system._startLifetime; set => _system._startLifetime = value; }
        }

        public struct EmissionModule
        {
            private readonly ParticleSystem _system;
            internal EmissionModule(ParticleSystem system) { _system = system; }
            public Burst GetBurst(int index) => _system._bursts[index];
            public void SetBurst(int index, Burst burst) => _system._bursts[index] = burst;
        }

        public struct ShapeModule
        {
            private readonly ParticleSystem _system;
            internal ShapeModule(ParticleSystem system) { _system = system; }
            public float radius { get => _system._radius; set => _system._radius = value; }
            public float radiusSpread { get => _system._radiusSpread; set => _system._radiusSpread = value; }
        }
    }
}
