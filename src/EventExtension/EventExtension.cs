/*
 * Extension methods that invoke a zero-, one- or two-argument Action only when the delegate passed
 * in is non-null, so callers can raise events that have no subscribers without their own null
 * check.
 */
using System;

namespace EventExtension
{
	public static class EventExtension
	{
		public static void SafeInvoke<T1, T2>(this Action<T1, T2> method, T1 param1, T2 param2)
		{
			if (method == null)
			{
				return;
			}
			method.Invoke(param1, param2);
		}

		public static void SafeInvoke<T>(this Action<T> method, T param)
		{
			if (method == null)
			{
				return;
			}
			method.Invoke(param);
		}

		public static void SafeInvoke(this Action method)
		{
			if (method == null)
			{
				return;
			}
			method.Invoke();
		}
	}
}
