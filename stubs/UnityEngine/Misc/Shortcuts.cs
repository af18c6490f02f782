// Stand-in for the Unity 4 component shortcuts of the rendering, audio and animation kinds (.renderer, .audio, .light, .animation, .particleSystem) and the renderer half of GameObject.CreatePrimitive.
namespace UnityEngine {
    public partial class Component {
        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public AudioSource audio { get { return GetComponent<AudioSource>(); } }
        public Light light { get { return GetComponent<Light>(); } }
        public Animation animation { get { return GetComponent<Animation>(); } }
        public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }
    }

    public sealed partial class GameObject {
        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public AudioSource audio { get { return GetComponent<AudioSource>(); } }
        public Light light { get { return GetComponent<Light>(); } }

        // The renderer half of CreatePrimitive (the physics part adds the collider): the shape's mesh
        // and a renderer with a blank material.
        static partial void AddPrimitiveRenderer(GameObject go, PrimitiveType type) {
            go.AddComponent<MeshFilter>().sharedMesh = Mesh.Primitive(type);
            go.AddComponent<MeshRenderer>().sharedMaterial = new Material();
        }
    }
}
