// Stand-in for UnityEngine.UI's Slider: value and range; onValueChanged runs when the value changes.
namespace UnityEngine.UI
{
	using UnityEngine.Events;

	public partial class Slider : Selectable
	{
		public class SliderEvent : UnityEvent<float> { }
		private float val;
		public float minValue { get; set; }
		private float max = 1f;
		public float maxValue { get { return max; } set { max = value; if (val > max) this.value = max; } }
		public SliderEvent onValueChanged { get; set; } = new SliderEvent();
		public float value
		{
			get { return val; }
			set {
				float v = Mathf.Clamp(value, minValue, maxValue);
				if (v == val) return;
				val = v;
				onValueChanged.Invoke(v);
			}
		}
	}
}
