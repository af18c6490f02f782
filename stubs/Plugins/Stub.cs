namespace SmartLocalization { class X{} } namespace Edelweiss.DecalSystem { class X{} } namespace DecalSystem.Runtime { class X{} } namespace Steamworks { class X{} }
