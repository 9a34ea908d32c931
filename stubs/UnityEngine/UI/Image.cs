// Stand-in for UnityEngine.UI's Image: its sprite kept, nothing drawn.
namespace UnityEngine.UI
{
	public partial class Image : Graphic
	{
		public Sprite sprite { get; set; }
		public Sprite overrideSprite { get; set; }
	}
}
