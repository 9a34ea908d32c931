// Stand-in for UnityEngine.UI's ScrollRect: values kept, nothing scrolls.
namespace UnityEngine.UI
{
	public partial class ScrollRect : Behaviour
	{
		public float horizontalNormalizedPosition { get; set; }
		public float verticalNormalizedPosition { get; set; }
	}
}
