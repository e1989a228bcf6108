// Stand-in for the Unity engine: cameras, renderers, materials, textures, animation, audio, physics bodies,
// colliders, lights and particles. Nothing is drawn or heard; each keeps the state the scripts set and read.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public Rect rect = new Rect(0, 0, 1, 1);
		public float orthographicSize = 5f;
		public float fieldOfView = 60f;

		/// <summary>The first enabled camera on an active object tagged MainCamera.</summary>
		public static Camera main
		{
			get
			{
				foreach (GameObject go in Engine.objects)
				{
					Camera cam = go.tag == "MainCamera" && go.activeInHierarchy ? go.GetComponent<Camera>() : null;
					if (cam != null && cam.enabled) return cam;
				}
				return null;
			}
		}

		/// <summary>Perspective projection to pixels, origin bottom left; z is the distance in front of the camera.</summary>
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float w = rect.width * Screen.width, h = rect.height * Screen.height;
			float tanHalf = Mathf.Tan(fieldOfView * Mathf.Deg2Rad / 2f);
			float sy = p.y / (p.z * tanHalf), sx = p.x / (p.z * tanHalf * (w / h));
			return new Vector3(rect.x * Screen.width + (sx + 1f) / 2f * w, rect.y * Screen.height + (sy + 1f) / 2f * h, p.z);
		}
	}

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}
	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
	}

	public class Material : Object
	{
		readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
		public Color color = Color.white;
		public Material() { }
		public Material(Material source)
		{
			name = source.name;
			color = source.color;
			foreach (KeyValuePair<string, Texture> t in source.textures) textures[t.Key] = t.Value;
		}
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public void SetTexture(string propertyName, Texture texture) { textures[propertyName] = texture; }
		public Texture GetTexture(string propertyName) { Texture t; return textures.TryGetValue(propertyName, out t) ? t : null; }
	}

	public class Renderer : Component
	{
		Material m_material;
		bool m_instanced;
		public bool enabled = true;
		public Material sharedMaterial { get { return m_material; } set { m_material = value; m_instanced = false; } }
		/// <summary>This renderer's own copy of the material, made on first use.</summary>
		public Material material
		{
			get
			{
				if (!m_instanced && m_material != null) m_material = new Material(m_material) { name = m_material.name + " (Instance)" };
				m_instanced = true;
				return m_material;
			}
			set { m_material = value; m_instanced = true; }
		}
		internal override Component CloneFor(GameObject owner)
		{
			Renderer r = (Renderer)base.CloneFor(owner);
			r.m_instanced = false;
			return r;
		}
	}
	public class SkinnedMeshRenderer : Renderer { }

	public class AnimationClip : Object
	{
		public float length = 1f;
	}
	public class AnimationState
	{
		public string name;
		public AnimationClip clip;
		public float speed = 1f;
	}

	/// <summary>Plays one state at a time; queued states follow when the playing clip has run its length.</summary>
	public class Animation : Behaviour, System.Collections.IEnumerable
	{
		Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
		List<AnimationState> queue = new List<AnimationState>();
		AnimationState current;
		float time;
		public AnimationClip clip;
		public bool playAutomatically = true;

		public AnimationState this[string name] { get { AnimationState s; return states.TryGetValue(name, out s) ? s : null; } }
		public void AddClip(AnimationClip clip, string newName) { states[newName] = new AnimationState { name = newName, clip = clip }; }
		public System.Collections.IEnumerator GetEnumerator() { return new List<AnimationState>(states.Values).GetEnumerator(); }
		public bool isPlaying { get { return current != null; } }
		public bool IsPlaying(string name) { return current != null && current.name == name; }
		public bool Play(string animation)
		{
			AnimationState s = this[animation];
			if (s == null) return false;
			queue.Clear();
			current = s;
			time = 0f;
			return true;
		}
		public void CrossFade(string animation, float fadeLength) { Play(animation); }
		public AnimationState CrossFadeQueued(string animation, float fadeLength)
		{
			AnimationState s = this[animation];
			if (s == null) return null;
			AnimationState queued = new AnimationState { name = s.name, clip = s.clip, speed = s.speed };
			queue.Add(queued);
			return queued;
		}
		public void Stop() { current = null; queue.Clear(); }

		void OnEnable() { if (playAutomatically && clip != null && current == null) Play(clip.name); }
		void Update()
		{
			if (current == null) return;
			time += Time.deltaTime * current.speed;
			if (queue.Count > 0 && time >= current.clip.length)
			{
				current = queue[0];
				queue.RemoveAt(0);
				time = 0f;
			}
		}
		internal override Component CloneFor(GameObject owner)
		{
			Animation a = (Animation)base.CloneFor(owner);
			a.states = new Dictionary<string, AnimationState>();
			foreach (AnimationState s in states.Values) a.states[s.name] = new AnimationState { name = s.name, clip = s.clip, speed = s.speed };
			a.queue = new List<AnimationState>();
			a.current = null;
			return a;
		}
	}

	public class AudioClip : Object { }
	/// <summary>Keeps volume, time and play state; there is no sound device.</summary>
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public float time;
		public bool playOnAwake = true;
		public bool isPlaying { get; private set; }
		void OnEnable() { if (playOnAwake && clip != null) Play(); }
		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }

		/// <summary>Each clip played at a point, with the point. As in the engine, a null clip throws.</summary>
		public static readonly List<KeyValuePair<AudioClip, Vector3>> playedAtPoint = new List<KeyValuePair<AudioClip, Vector3>>();
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position)
		{
			if (clip == null) throw new System.NullReferenceException("PlayClipAtPoint: clip is null");
			playedAtPoint.Add(new KeyValuePair<AudioClip, Vector3>(clip, position));
		}
	}

	public enum RigidbodyConstraints { None = 0, FreezeAll = 126 }
	/// <summary>Keeps the body's state; a force changes its velocity over one physics step. Nothing is simulated.</summary>
	public class Rigidbody : Component
	{
		public float mass = 1f;
		public bool useGravity = true;
		public bool isKinematic;
		public Vector3 velocity;
		public Vector3 angularVelocity;
		public RigidbodyConstraints constraints;
		public void AddForce(Vector3 force) { if (!isKinematic) velocity += force / mass * Time.fixedDeltaTime; }
		public void Sleep() { }
	}

	/// <summary>A box of size around center, in the object's space.</summary>
	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
		public Vector3 center;
		public Vector3 size = Vector3.one;
		public Bounds bounds
		{
			get
			{
				Vector3 s = transform.lossyScale;
				Quaternion r = transform.rotation;
				Vector3 ax = r * new Vector3(size.x * s.x, 0, 0), ay = r * new Vector3(0, size.y * s.y, 0), az = r * new Vector3(0, 0, size.z * s.z);
				Vector3 extent = new Vector3(Mathf.Abs(ax.x) + Mathf.Abs(ay.x) + Mathf.Abs(az.x), Mathf.Abs(ax.y) + Mathf.Abs(ay.y) + Mathf.Abs(az.y), Mathf.Abs(ax.z) + Mathf.Abs(ay.z) + Mathf.Abs(az.z));
				return new Bounds(transform.position + r * Vector3.Scale(s, center), extent);
			}
		}
	}

	public class Light : Behaviour { }
	public class ParticleSystem : Component
	{
		public bool isPlaying { get; private set; } = true;
		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
	}
}
