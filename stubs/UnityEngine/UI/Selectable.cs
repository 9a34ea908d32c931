// Stand-in for UnityEngine.UI's Selectable: interactable kept.
namespace UnityEngine.UI
{
	public partial class Selectable : Behaviour
	{
		public bool interactable { get; set; } = true;
	}
}
