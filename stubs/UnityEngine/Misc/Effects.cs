// Stand-in for ParticleSystem, the Unity 4 cloth components and TerrainData. No particle or cloth is simulated; a particle system's playback time runs on Time.time while it plays, and no terrain splat weight is painted.
using System;

namespace UnityEngine {
    public sealed class ParticleSystem : Component {
        public struct CollisionEvent {
            public Vector3 intersection;
            public Vector3 normal;
            public Vector3 velocity;
        }

        bool playing, paused;
        float timeValue, syncedAt;
        // Inspector values; a new system lasts five seconds and loops, as in Unity.
        public float duration = 5f;
        public bool loop = true;
        public bool enableEmission = true;

        public bool isPlaying { get { Sync(); return playing && !paused; } }
        public float time { get { Sync(); return timeValue; } set { Sync(); timeValue = Mathf.Clamp(value, 0f, duration); } }

        // Play and Pause act on the child systems too, as Unity's do by default.
        public void Play() { foreach (ParticleSystem p in Tree()) p.PlayOne(); }
        public void Pause() { foreach (ParticleSystem p in Tree()) { p.Sync(); p.paused = true; } }
        public void Clear() { }
        void PlayOne() {
            Sync();
            if (!playing && !paused && timeValue >= duration) timeValue = 0f;
            playing = true;
            paused = false;
        }
        ParticleSystem[] Tree() { return gameObject == null ? new[] { this } : gameObject.GetComponentsInChildren<ParticleSystem>(true); }

        // Particles are not simulated: none collides.
        public int safeCollisionEventSize { get { return 0; } }
        public int GetCollisionEvents(GameObject go, CollisionEvent[] collisionEvents) { return 0; }

        void Sync() {
            float now = Time.time;
            float elapsed = now - syncedAt;
            syncedAt = now;
            if (!playing || paused || elapsed <= 0f || gameObject == null || !gameObject.activeInHierarchy) return;
            timeValue += elapsed;
            if (timeValue < duration) return;
            if (loop && duration > 0f) timeValue %= duration;
            else { timeValue = duration; playing = false; }
        }
    }

    public sealed class InteractiveCloth : Component { }

    public sealed class SplatPrototype {
        public Texture2D texture;
    }

    public sealed class TerrainData : Object {
        SplatPrototype[] splats = new SplatPrototype[0];
        public Vector3 size = new Vector3(1000f, 600f, 1000f);
        public int alphamapResolution = 512;

        public int alphamapWidth { get { return alphamapResolution; } }
        public int alphamapHeight { get { return alphamapResolution; } }
        public int alphamapLayers { get { return splats.Length; } }
        public SplatPrototype[] splatPrototypes { get { return (SplatPrototype[])splats.Clone(); } set { splats = (SplatPrototype[])value.Clone(); } }

        /// <summary>Weights per cell [y, x, layer]; nothing paints them, so every cell weighs 0.</summary>
        public float[,,] GetAlphamaps(int x, int y, int width, int height) { return new float[height, width, alphamapLayers]; }
    }
}
