// Stand-in for UnityEngine.UI's Button: its onClick listeners run on a click (Engine.Click).
namespace UnityEngine.UI
{
	using UnityEngine.Events;

	public partial class Button : Selectable
	{
		public class ButtonClickedEvent : UnityEvent { }
		public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
	}
}
