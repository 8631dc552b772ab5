// Stand-in for UnityEngine.Camera: a perspective camera whose projection maps world points to screen pixels and back.
using System;

namespace UnityEngine
{
    public partial class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;

        // The first enabled camera of an active object in the scene (the scene's main camera).
        public static Camera main
        {
            get
            {
                foreach (GameObject go in Engine.objects)
                {
                    if (go.destroyed || !go.activeInHierarchy) continue;
                    foreach (Component c in go.components)
                    {
                        Camera cam = c as Camera;
                        if (cam != null && cam.enabled && !cam.destroyed) return cam;
                    }
                }
                return null;
            }
        }

        float Focal()
        {
            return Screen.height * 0.5f / (float)Math.Tan(fieldOfView * Mathf.Deg2Rad * 0.5f);
        }

        // x, y in pixels from the bottom left; z the distance in front of the camera.
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float f = local.z == 0f ? 0f : Focal() / local.z;
            return new Vector3(Screen.width * 0.5f + local.x * f, Screen.height * 0.5f + local.y * f, local.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float f = position.z / Focal();
            Vector3 local = new Vector3((position.x - Screen.width * 0.5f) * f, (position.y - Screen.height * 0.5f) * f, position.z);
            return transform.position + transform.rotation * local;
        }
    }
}
