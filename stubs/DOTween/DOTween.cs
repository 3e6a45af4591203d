// Stand-in for DOTween (DG.Tweening), the tween engine. ParticleText names its namespace but calls
// nothing of it; members join here with the files that call them.
namespace DG.Tweening
{
}
