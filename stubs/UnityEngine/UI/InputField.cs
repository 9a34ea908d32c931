// Stand-in for UnityEngine.UI's InputField: the text the host types.
namespace UnityEngine.UI
{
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
}
