// Stands in for Unity's Standard Assets image effect BlurOptimized: a plain stand-in for running
// here. Nothing is rendered; the component only holds its settings.
namespace UnityStandardAssets.ImageEffects
{
	public class BlurOptimized : UnityEngine.MonoBehaviour
	{
		public int blurIterations;
		public float blurSize;
		public bool forceRenderEveryFrame;
	}
}
