// Stand-in for the Unity engine's SpriteRenderer: values kept, nothing drawn.
namespace UnityEngine
{
	public partial class SpriteRenderer : Renderer
	{
		public Color color { get; set; } = Color.white;
		public Sprite sprite { get; set; }
	}
}
