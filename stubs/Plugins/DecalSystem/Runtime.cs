// Stand-in for the DecalSystem.Runtime namespace of the decal system. src/AbstractSliceHandler.cs
// imports it but uses none of its types, so it holds only this marker, which makes the namespace
// exist.
namespace DecalSystem.Runtime {
    public static class DecalSystemRuntime { }
}
