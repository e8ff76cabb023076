/*
 * Each Fire overload, for Action delegates of zero to four arguments, invokes the delegate only
 * when it is non-null, so code can raise a callback or event that has no subscribers without
 * testing it first.
 */
using System;

namespace MallMiniGame
{
	public static class ActionExtensions
	{
		public static void Fire (this Action action)
		{
			if (action != null)
				action();
		}

		public static void Fire<T> (this Action<T> action, T t)
		{
			if (action != null)
				action (t);
		}

		public static void Fire<T, V> (this Action<T, V> action, T t, V v)
		{
			if (action != null)
				action (t, v);
		}

		public static void Fire<T, V, U> (this Action<T, V, U> action, T t, V v, U u)
		{
			if (action != null)
				action (t, v, u);
		}

		public static void Fire<T, V, U, W> (this Action<T, V, U, W> action, T t, V v, U u, W w)
		{
			if (action != null)
				action (t, v, u, w);
		}
	}
}
