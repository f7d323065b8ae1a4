// Stand-in for Unity's renderers, particles, animator, camera, quality settings, gizmos and movie player: they keep the
// values set and draw nothing; the camera does real orthographic maths.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Draws an object: a material, bounds and a sorting order.
    /// </summary>
    public class Renderer : Component
    {
        public bool enabled = true;

        /// <summary>The box the object fills in the world; 1x1x1 by default.</summary>
        public Bounds bounds = new Bounds { size = Vector3.one };

        public int sortingOrder;

        [SerializeField] private Material m_Material;

        /// <summary>The material; a blank one is made the first time there is none.</summary>
        public Material material
        {
            get
            {
                if (m_Material == null)
                    m_Material = new Material();
                return m_Material;
            }
            set { m_Material = value; }
        }
    }

    /// <summary>Draws a sprite tinted by a colour.</summary>
    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;

        public Color color = Color.white;
    }

    /// <summary>Draws a skinned mesh.</summary>
    public class SkinnedMeshRenderer : Renderer { }

    /// <summary>
    /// Draws a line through points.
    /// </summary>
    public class LineRenderer : Renderer
    {
        /// <summary>The points of the line.</summary>
        internal List<Vector3> m_Positions = new List<Vector3>();

        public void SetPosition(int index, Vector3 position)
        {
            while (m_Positions.Count <= index)
                m_Positions.Add(Vector3.zero);
            m_Positions[index] = position;
        }
    }

    /// <summary>
    /// A particle effect: keeps its timings; plays nothing.
    /// </summary>
    public class ParticleSystem : Component
    {
        /// <summary>Seconds a particle lives.</summary>
        public float startLifetime = 1f;

        /// <summary>Seconds one cycle of the effect lasts.</summary>
        public float duration = 1f;

        public void Play() { }

        public void Stop() { }

        /// <summary>Removes the particles alive: there are none here.</summary>
        public void Clear() { }
    }

    /// <summary>
    /// Runs animations: keeps the last trigger set.
    /// </summary>
    public class Animator : Behaviour
    {
        internal string m_LastTrigger;

        public void SetTrigger(string name) { m_LastTrigger = name; }
    }

    /// <summary>
    /// An orthographic camera at its transform.
    /// </summary>
    public class Camera : Behaviour
    {
        /// <summary>Half the height of the view in world units.</summary>
        public float orthographicSize = 5f;

        /// <summary>The first enabled camera among the active objects.</summary>
        public static Camera main
        {
            get
            {
                foreach (Camera camera in FindObjectsOfType(typeof(Camera)))
                {
                    if (camera.enabled)
                        return camera;
                }
                return null;
            }
        }

        public int pixelWidth { get { return Screen.width; } }

        public int pixelHeight { get { return Screen.height; } }

        /// <summary>
        /// The world point at a screen pixel (from the bottom left), position.z world units in front of the camera.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float halfHeight = orthographicSize;
            float halfWidth = orthographicSize * pixelWidth / pixelHeight;
            var local = new Vector3(
                (position.x / pixelWidth * 2f - 1f) * halfWidth,
                (position.y / pixelHeight * 2f - 1f) * halfHeight,
                position.z);
            return transform.position + transform.rotation * local;
        }
    }

    /// <summary>
    /// The graphics quality: keeps the level set.
    /// </summary>
    public static class QualitySettings
    {
        internal static int s_Level;

        public static void SetQualityLevel(int index) { s_Level = index; }
    }

    /// <summary>
    /// Editor drawing: keeps the colour and draws nothing.
    /// </summary>
    public static class Gizmos
    {
        public static Color color { get; set; }

        public static void DrawSphere(Vector3 center, float radius) { }
    }

    /// <summary>
    /// The phone's movie player: there is no movie, so it returns at once.
    /// </summary>
    public static class Handheld
    {
        public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode)
        {
            return true;
        }
    }

    public enum FullScreenMovieControlMode
    {
        CancelOnInput = 2,
        Hidden = 3
    }

    public enum FullScreenMovieScalingMode
    {
        AspectFit = 1
    }
}
