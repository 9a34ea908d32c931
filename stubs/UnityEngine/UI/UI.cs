// Stand-in for UnityEngine.UI, UnityEngine.Events, UnityEngine.EventSystems and UnityEngine.SceneManagement:
// values are kept, nothing is drawn; a click is Engine.Click.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	public abstract partial class UnityEventBase
	{
		/// <summary>Stand-in only: number of runtime listeners.</summary>
		public abstract int Count { get; }
	}

	public partial class UnityEvent : UnityEventBase
	{
		private readonly List<UnityAction> listeners = new List<UnityAction>();
		public override int Count { get { return listeners.Count; } }
		public void AddListener(UnityAction a) { listeners.Add(a); }
		public void Invoke() { foreach (UnityAction a in listeners.ToArray()) a(); }
	}

	public partial class UnityEvent<T0> : UnityEventBase
	{
		private readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
		public override int Count { get { return listeners.Count; } }
		public void AddListener(UnityAction<T0> a) { listeners.Add(a); }
		public void Invoke(T0 v) { foreach (UnityAction<T0> a in listeners.ToArray()) a(v); }
	}
}

namespace UnityEngine.UI
{
	using UnityEngine.Events;

	public partial class Graphic : Behaviour
	{
		public Color color { get; set; } = Color.white;
	}

	public partial class Image : Graphic
	{
		public Sprite sprite { get; set; }
		public Sprite overrideSprite { get; set; }
	}

	public partial class Text : Graphic
	{
		public string text { get; set; } = "";
	}

	public partial class Selectable : Behaviour
	{
		public bool interactable { get; set; } = true;
	}

	public partial class Button : Selectable
	{
		public class ButtonClickedEvent : UnityEvent { }
		public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
	}

	public partial class InputField : Selectable
	{
		private string value = "";
		/// <summary>The typed text; as in Unity, its child "Text" (the text component) shows it.</summary>
		public string text
		{
			get { return value; }
			set {
				this.value = value ?? "";
				Transform t = gameObject == null ? null : transform.Find("Text");
				Text shown = t == null ? null : t.GetComponent<Text>();
				if (shown != null) shown.text = this.value;
			}
		}
	}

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

	public partial class ScrollRect : Behaviour
	{
		public float horizontalNormalizedPosition { get; set; }
		public float verticalNormalizedPosition { get; set; }
	}
}

namespace UnityEngine.EventSystems
{
	public partial class EventSystem : Behaviour
	{
		private static EventSystem currentSystem;
		public static EventSystem current
		{
			get { if (currentSystem == null) currentSystem = new GameObject("EventSystem").AddComponent<EventSystem>(); return currentSystem; }
			set { currentSystem = value; }
		}
		public GameObject selected;
		public void SetSelectedGameObject(GameObject g) { selected = g; }
	}
}

namespace UnityEngine.SceneManagement
{
	public partial struct Scene
	{
		public string name { get; internal set; }
	}

	public static partial class SceneManager
	{
		/// <summary>Loads the scene the host registered under that name, at the end of the frame.</summary>
		public static void LoadScene(string sceneName) { Engine.RequestLoad(sceneName); }
		public static Scene GetActiveScene() { return new Scene { name = Engine.ActiveSceneName }; }
	}
}
