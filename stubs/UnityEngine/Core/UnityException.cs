// Stand-in for UnityEngine.UnityException: what the engine throws for misuse (a child index out of bounds...).
using System;

namespace UnityEngine
{
	public class UnityException : Exception
	{
		public UnityException()
		{
		}

		public UnityException(string _message) : base(_message)
		{
		}

		public UnityException(string _message, Exception _innerException) : base(_message, _innerException)
		{
		}
	}
}
