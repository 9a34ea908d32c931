// Stand-in for UnityEngine.UI's Text: the text kept, nothing drawn.
namespace UnityEngine.UI
{
	public partial class Text : Graphic
	{
		public string text { get; set; } = "";
	}
}
