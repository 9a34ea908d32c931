// Stand-in for UnityEngine.UI's Graphic: its colour kept, nothing drawn.
namespace UnityEngine.UI
{
	public partial class Graphic : Behaviour
	{
		public Color color { get; set; } = Color.white;
	}
}
