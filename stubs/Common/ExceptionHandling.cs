// Stand-in for the maker's framework: exception handling helpers.
using System;
using System.IO;

namespace Enterprise.Common
{
	public static class ExceptionHandling
	{
		/// <summary>
		/// A non-critical exception goes to the handler, whose result or throw stands; a critical one passes.
		/// </summary>
		public static T CriticalExceptionSafeHandle<T>(Func<T> action, Func<Exception, T> handler)
		{
			try
			{
				return action();
			}
			catch (Exception exception) when (!IsCritical(exception))
			{
				return handler(exception);
			}
		}

		public static void CriticalExceptionSafeHandle(Action action, Action<Exception> handler)
		{
			CriticalExceptionSafeHandle(action, handler, () => { });
		}

		/// <summary>
		/// The final action runs last in every case.
		/// </summary>
		public static void CriticalExceptionSafeHandle(Action action, Action<Exception> handler, Action finalAction)
		{
			try
			{
				CriticalExceptionSafeHandle<object>(() => { action(); return null; }, exception => { handler(exception); return null; });
			}
			finally
			{
				finalAction();
			}
		}

		/// <summary>
		/// A blocked-file error goes to the handler; any other exception passes.
		/// </summary>
		public static void SafeHandleFileBlockedError(Action action, Action<Exception> handler)
		{
			try
			{
				action();
			}
			catch (Exception exception) when (exception is IOException || exception is UnauthorizedAccessException)
			{
				handler(exception);
			}
		}

		private static bool IsCritical(Exception exception)
		{
			return exception is OutOfMemoryException || exception is StackOverflowException || exception is AccessViolationException;
		}
	}

	public static class Functions
	{
		public static bool GetTrue<T>(T value)
		{
			return true;
		}
	}

	public static class Actions
	{
		public static void DoNothing<T>(T value)
		{
		}
	}
}
