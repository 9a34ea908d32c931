// Stand-in for the Unity engine's Renderer: values kept, nothing drawn.
namespace UnityEngine
{
	public partial class Renderer : Component
	{
		public string sortingLayerName { get; set; } = "Default";
		public int sortingOrder { get; set; }
	}
}
