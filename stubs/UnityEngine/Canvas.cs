// Stand-in for the Unity engine's Canvas: sorting values kept, nothing drawn.
namespace UnityEngine
{
	public partial class Canvas : Behaviour
	{
		public string sortingLayerName { get; set; } = "Default";
		public int sortingOrder { get; set; }
	}
}
