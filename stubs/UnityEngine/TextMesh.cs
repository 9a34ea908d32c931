// Stand-in for the Unity engine's TextMesh: the text kept, nothing drawn.
namespace UnityEngine
{
	public partial class TextMesh : Component
	{
		public Color color { get; set; } = Color.white;
		public int fontSize { get; set; }
		public string text { get; set; } = "";
	}
}
