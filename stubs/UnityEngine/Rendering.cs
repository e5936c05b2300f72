// Stand-in for the Unity engine: renderers, mesh filter, line renderer, camera and screen (values only, nothing is drawn).
using System;

namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField] private bool isEnabled = true;
        [SerializeField] private Material sharedMaterial;
        private bool ownsMaterial;

        public bool enabled
        {
            get => isEnabled;
            set => isEnabled = value;
        }

        public Material material
        {
            // The first read swaps in a copy holding only mainTexture and color, where Unity's
            // copy duplicates every property of the shared material.
            get
            {
                if (!ownsMaterial)
                {
                    sharedMaterial = sharedMaterial == null
                        ? new Material()
                        : new Material { mainTexture = sharedMaterial.mainTexture, color = sharedMaterial.color };
                    ownsMaterial = true;
                }

                return sharedMaterial;
            }
            set
            {
                sharedMaterial = value;
                ownsMaterial = true;
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class MeshFilter : Component
    {
        [SerializeField] private Mesh sharedMesh;
        private bool ownsMesh;

        public Mesh mesh
        {
            // The copy made on first read keeps only the vertices, while Unity duplicates the
            // whole shared mesh.
            get
            {
                if (!ownsMesh)
                {
                    sharedMesh = sharedMesh == null ? new Mesh() : new Mesh { vertices = sharedMesh.vertices };
                    ownsMesh = true;
                }

                return sharedMesh;
            }
            set
            {
                sharedMesh = value;
                ownsMesh = true;
            }
        }
    }

    public class LineRenderer : Renderer
    {
        [SerializeField] private Vector3[] positions = new Vector3[2];

        public int positionCount
        {
            get => positions.Length;
            set
            {
                var resized = new Vector3[Math.Max(0, value)];
                Array.Copy(positions, resized, Math.Min(positions.Length, resized.Length));
                positions = resized;
            }
        }

        public void SetPosition(int index, Vector3 position)
        {
            positions[index] = position;
        }

        public Vector3 GetPosition(int index) => positions[index];
    }

    public class Camera : Behaviour
    {
        [SerializeField] private bool isOrthographic = true;
        [SerializeField] private float size = 5f;
        [SerializeField] private RenderTexture target;

        public static Camera main
        {
            get
            {
                foreach (var go in GameObject.FindGameObjectsWithTag("MainCamera"))
                {
                    var camera = go.GetComponent<Camera>();
                    if (camera != null && camera.enabled)
                    {
                        return camera;
                    }
                }

                return null;
            }
        }

        public bool orthographic
        {
            get => isOrthographic;
            set => isOrthographic = value;
        }

        public float orthographicSize
        {
            get => size;
            set => size = value;
        }

        public RenderTexture targetTexture
        {
            get => target;
            set => target = value;
        }

        public int pixelWidth => targetTexture != null ? targetTexture.width : Screen.width;
        public int pixelHeight => targetTexture != null ? targetTexture.height : Screen.height;
        public float aspect => (float)pixelWidth / pixelHeight;

        /// <summary>
        /// Always maps as an orthographic camera and ignores rotation; Unity also handles
        /// perspective and rotated cameras.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 origin = transform.position;
            float halfHeight = orthographicSize;
            float halfWidth = orthographicSize * aspect;
            return new Vector3(
                origin.x + (position.x / pixelWidth - 0.5f) * 2f * halfWidth,
                origin.y + (position.y / pixelHeight - 0.5f) * 2f * halfHeight,
                origin.z + position.z);
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Settable here, unlike Unity, where both sizes are read-only.
        /// </summary>
        public static int width { get; set; } = 1280;
        public static int height { get; set; } = 720;
    }
}
