// Stands in for Unity's engine: written from this project's callers.
using System;
using System.Linq;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public bool orthographic;

        /// <summary>
        /// Takes the first enabled camera; Unity's Camera.main takes the first enabled camera
        /// tagged MainCamera.
        /// </summary>
        public static Camera main => allCameras.FirstOrDefault();
        public static Camera[] allCameras => Engine.Live<Camera>().Where(c => c.enabled).ToArray();

        float TanHalf => MathF.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
        static float Aspect => (float)Screen.width / Screen.height;

        /// <summary>Perspective ray from the camera's position through the pixel (origin bottom left).</summary>
        public Ray ScreenPointToRay(Vector3 pos)
        {
            // The ray is always perspective and starts at the camera's position, even when
            // orthographic is set; Unity starts the ray on the near clip plane and gives parallel
            // rays for an orthographic camera.
            var x = (pos.x / Screen.width * 2f - 1f) * TanHalf * Aspect;
            var y = (pos.y / Screen.height * 2f - 1f) * TanHalf;
            return new Ray(transform.position, transform.rotation * new Vector3(x, y, 1f));
        }

        /// <summary>Pixel x, y (origin bottom left) and z, the depth in front of the camera.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var p = Transform.Inverse(transform.rotation) * (position - transform.position);
            return new Vector3(
                (p.x / (p.z * TanHalf * Aspect) + 1f) * 0.5f * Screen.width,
                (p.y / (p.z * TanHalf) + 1f) * 0.5f * Screen.height,
                p.z);
        }
    }

    public sealed class BoxCollider : Component
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
    }

    public struct RaycastHit
    {
        public BoxCollider collider { get; internal set; }
    }

    public static class Physics
    {
        /// <summary>The nearest box of an active object hit within maxDistance; boxes turn with their object.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default;
            var best = maxDistance;
            foreach (var box in Engine.Live<BoxCollider>())
            {
                var t = box.transform;
                var inverse = Transform.Inverse(t.rotation);
                var origin = inverse * (ray.origin - t.TransformPoint(box.center));
                var direction = inverse * ray.direction;
                var half = Vector3.Scale(box.size, t.lossyScale) * 0.5f;
                float near = float.NegativeInfinity, far = float.PositiveInfinity;
                for (int axis = 0; axis < 3; axis++)
                {
                    var (o, d, h) = axis == 0 ? (origin.x, direction.x, half.x) : axis == 1 ? (origin.y, direction.y, half.y) : (origin.z, direction.z, half.z);
                    h = MathF.Abs(h);
                    if (MathF.Abs(d) < 1e-9f)
                    {
                        if (MathF.Abs(o) > h) far = float.NegativeInfinity;
                        continue;
                    }
                    var (a, b) = ((-h - o) / d, (h - o) / d);
                    near = MathF.Max(near, MathF.Min(a, b));
                    far = MathF.Min(far, MathF.Max(a, b));
                }
                if (near > far || near < 0f || near > best) continue;
                best = near;
                hitInfo = new RaycastHit { collider = box };
            }
            return hitInfo.collider != null;
        }
    }
}
