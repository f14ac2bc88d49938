// Stands in for the engine's 3D and rendering components (Bounds, Camera, Ray, Physics, Collider,
// Renderer, MeshRenderer, LineRenderer, Animator). Nothing is drawn: cameras project points
// (looking along +z, unrotated), colliders are boxes that Physics.Raycast tests, renderers keep their
// materials and bounds, line renderers keep their points, animators keep their parameters.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    [Serializable]
    public struct Bounds
    {
        public Vector3 center;
        public Vector3 extents;

        public Bounds(Vector3 center, Vector3 size)
        {
            this.center = center;
            extents = size * 0.5f;
        }

        public Vector3 size
        {
            get => extents * 2f;
            set => extents = value * 0.5f;
        }

        public Vector3 min => center - extents;
        public Vector3 max => center + extents;

        public bool Contains(Vector3 p) =>
            p.x >= min.x && p.x <= max.x && p.y >= min.y && p.y <= max.y && p.z >= min.z && p.z <= max.z;

        /// <summary>Distance along the ray to the box, or false when it misses.</summary>
        public bool IntersectRay(Ray ray, out float distance)
        {
            var tMin = float.NegativeInfinity;
            var tMax = float.PositiveInfinity;
            float[] o = {ray.origin.x, ray.origin.y, ray.origin.z};
            float[] d = {ray.direction.x, ray.direction.y, ray.direction.z};
            float[] lo = {min.x, min.y, min.z};
            float[] hi = {max.x, max.y, max.z};
            for (var i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-12f)
                {
                    if (o[i] < lo[i] || o[i] > hi[i])
                    {
                        distance = 0;
                        return false;
                    }

                    continue;
                }

                var t1 = (lo[i] - o[i]) / d[i];
                var t2 = (hi[i] - o[i]) / d[i];
                tMin = Math.Max(tMin, Math.Min(t1, t2));
                tMax = Math.Min(tMax, Math.Max(t1, t2));
            }

            distance = Math.Max(0, tMin);
            return tMax >= Math.Max(0, tMin);
        }
    }

    public struct Ray
    {
        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction.normalized;
        }

        public Vector3 origin { get; set; }
        public Vector3 direction { get; set; }

        public Vector3 GetPoint(float distance) => origin + direction * distance;
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }
        public Transform transform => collider == null ? null : collider.transform;
    }

    public class Collider : Behaviour
    {
        /// <summary>
        /// Zero size at the object's position, unlike Unity, where bounds covers the collider's
        /// shape, so a ray hits only through that point.
        /// </summary>
        public Bounds bounds => new Bounds(transform.position, Vector3.zero);
    }

    public static class Physics
    {
        /// <summary>The nearest enabled collider on an active object that the ray crosses.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity)
        {
            hitInfo = default;
            var best = float.PositiveInfinity;
            foreach (var collider in Object.FindObjectsOfType<Collider>())
            {
                if (!collider.enabled) continue;
                // A box holding the ray's origin is hit at distance 0, unlike Unity's
                // Physics.Raycast, which misses colliders the ray starts inside.
                if (!collider.bounds.IntersectRay(ray, out var distance) || distance > maxDistance || distance >= best)
                    continue;
                best = distance;
                hitInfo = new RaycastHit {collider = collider, distance = distance, point = ray.GetPoint(distance)};
            }

            return hitInfo.collider != null;
        }
    }

    public class Camera : Behaviour
    {
        /// <summary>
        /// Orthographic by default, unlike a new Unity camera, which is perspective.
        /// </summary>
        public bool orthographic = true;
        public float orthographicSize = 5f;
        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f;

        /// <summary>The first enabled camera (the stand-in has no tags).</summary>
        public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled);

        public int pixelWidth => Screen.width;
        public int pixelHeight => Screen.height;
        public float aspect => pixelHeight == 0 ? 1f : (float) pixelWidth / pixelHeight;

        // Half the visible height at a distance along the view.
        private float HalfHeight(float depth) =>
            orthographic ? orthographicSize : Math.Max(depth, 1e-6f) * (float) Math.Tan(fieldOfView * Math.PI / 360.0);

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var rel = position - transform.position;
            var half = HalfHeight(rel.z);
            return new Vector3(
                (rel.x / (half * aspect) * 0.5f + 0.5f) * pixelWidth,
                (rel.y / half * 0.5f + 0.5f) * pixelHeight,
                rel.z);
        }

        /// <summary>The point at screen position (x, y) and distance z from the camera.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            var half = HalfHeight(position.z);
            var pos = transform.position;
            return new Vector3(
                pos.x + ((pixelWidth == 0 ? 0 : position.x / pixelWidth) - 0.5f) * 2f * half * aspect,
                pos.y + ((pixelHeight == 0 ? 0 : position.y / pixelHeight) - 0.5f) * 2f * half,
                pos.z + position.z);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            if (orthographic)
                return new Ray(ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane)), Vector3.forward);
            var far = ScreenToWorldPoint(new Vector3(position.x, position.y, 1f));
            // Starts at the camera, unlike Unity, whose ray starts on the near clip plane.
            return new Ray(transform.position, far - transform.position);
        }
    }

    public class Renderer : Behaviour
    {
        [SerializeField] private Material[] m_Materials = new Material[0];
        private bool _instanced;

        /// <summary>The bounds of the mesh in local space (a unit cube unless set).</summary>
        public Bounds localBounds { get; set; } = new Bounds(Vector3.zero, Vector3.one);

        /// <summary>
        /// The size ignores rotation, unlike Unity, whose world bounds enclose the rotated mesh.
        /// </summary>
        public Bounds bounds =>
            new Bounds(transform.TransformPoint(localBounds.center), Vector3.Scale(localBounds.size, transform.lossyScale));

        public Material[] sharedMaterials
        {
            get => (Material[]) m_Materials.Clone();
            set
            {
                m_Materials = value ?? new Material[0];
                _instanced = false;
            }
        }

        public Material sharedMaterial
        {
            get => m_Materials.FirstOrDefault();
            set => sharedMaterials = new[] {value};
        }

        /// <summary>This renderer's own copies of its materials, made on first use.</summary>
        public Material[] materials
        {
            get
            {
                if (!_instanced)
                {
                    m_Materials = m_Materials.Select(m => m == null ? null : new Material(m)).ToArray();
                    _instanced = true;
                }

                // Returns the renderer's own array, unlike Unity, which returns a copy, so writes
                // into it change the renderer.
                return m_Materials;
            }
            set
            {
                m_Materials = value ?? new Material[0];
                _instanced = true;
            }
        }

        public Material material
        {
            get => materials.FirstOrDefault();
            set => materials = new[] {value};
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class LineRenderer : Renderer
    {
        private Vector3[] _positions = new Vector3[0];

        public int positionCount
        {
            get => _positions.Length;
            set => Array.Resize(ref _positions, Math.Max(0, value));
        }

        public void SetPosition(int index, Vector3 position) => _positions[index] = position;

        public void SetPositions(Vector3[] positions)
        {
            for (var i = 0; i < positions.Length && i < _positions.Length; i++) _positions[i] = positions[i];
        }
    }

    public class Animator : Behaviour
    {
        private readonly Dictionary<int, bool> _bools = new Dictionary<int, bool>();

        /// <summary>
        /// string.GetHashCode changes between runs on .NET Core, unlike Unity's hash, which is the
        /// same every run.
        /// </summary>
        public static int StringToHash(string name) => name.GetHashCode();

        public void SetBool(int id, bool value) => _bools[id] = value;

        public bool GetBool(int id) => _bools.TryGetValue(id, out var value) && value;
    }
}

namespace UnityEngine.Animations
{
    /// <summary>Stands in for UnityEngine.Animations.Axis; nothing uses its values, only the namespace.</summary>
    public enum Axis
    {
    }
}
