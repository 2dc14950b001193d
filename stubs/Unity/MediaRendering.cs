// Stand-in for Unity's rendering types (Camera, Renderer, MeshRenderer, SkinnedMeshRenderer,
// Material). Nothing is drawn: they keep the state the game sets and reads.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public float depth;
        public float orthographicSize = 5f;

        // The first enabled camera in an active GameObject.
        public static Camera main
        {
            get
            {
                foreach (Camera c in FindObjectsOfType<Camera>()) if (c.enabled) return c;
                return null;
            }
        }
    }

    public class Material : Object
    {
        public Color color = Color.white;

        // Stand-in only: a blank material with a name.
        public Material(string name) { this.name = name; }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material material;
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer
    {
        private readonly List<float> weights = new List<float>();

        public void SetBlendShapeWeight(int index, float value)
        {
            if (index < 0) { Debug.LogError("Array index (" + index + ") is out of bounds"); return; }
            while (weights.Count <= index) weights.Add(0f);
            weights[index] = value;
        }

        public float GetBlendShapeWeight(int index) { return index >= 0 && index < weights.Count ? weights[index] : 0f; }
    }
}
