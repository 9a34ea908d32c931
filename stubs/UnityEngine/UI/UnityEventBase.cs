// Stand-in for UnityEngine.Events' UnityEventBase.
namespace UnityEngine.Events
{
	public abstract partial class UnityEventBase
	{
		/// <summary>Stand-in only: number of runtime listeners.</summary>
		public abstract int Count { get; }
	}
}
