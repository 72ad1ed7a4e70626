// Stand-in for the DOTween tween library that HomeHandler names: nothing of it is called, so only its
// namespace is here. An empty namespace exists only in the assembly that declares it, so Game.csproj
// compiles this file too.
namespace DG.Tweening { }
