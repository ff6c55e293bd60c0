// Stand-in for the maker's framework: component logging, with loggers that write to a TextWriter.
using System;
using System.IO;
using System.Linq;

namespace Enterprise.Common.Logging
{
	public enum EventSeverity
	{
		Verbose,
		Diagnostic,
		Information,
		Warning,
		Error
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class EventSeverityAttribute : Attribute
	{
		public EventSeverityAttribute(EventSeverity severity)
		{
			Severity = severity;
		}

		public EventSeverity Severity { get; }
	}

	public interface IComponentLogger
	{
		void Write(EventSeverity severity, string message);
		void WriteException(Exception exception);
		void WriteInformation(string message);
	}

	public interface IComponentLogger<in TEvent>
	{
		void Write(TEvent loggedEvent);
		void Write(string message, TEvent loggedEvent);
		void WriteException(Exception exception);
		void WriteInformation(string message);
	}

	public interface ISupportInformationLogger
	{
		void Log(string message);
	}

	/// <summary>
	/// Writes one line an entry: severity, component and message.
	/// </summary>
	public class TextWriterLogger : IComponentLogger, ISupportInformationLogger
	{
		public TextWriterLogger(TextWriter writer, string componentName)
		{
			_writer = writer;
			_componentName = componentName;
		}

		public void Write(EventSeverity severity, string message)
		{
			lock (_writer)
				_writer.WriteLine("{0} [{1}] {2}", severity, _componentName, message);
		}

		public void WriteException(Exception exception)
		{
			Write(EventSeverity.Error, exception.ToString());
		}

		public void WriteInformation(string message)
		{
			Write(EventSeverity.Information, message);
		}

		public void Log(string message)
		{
			Write(EventSeverity.Diagnostic, message);
		}

		private readonly TextWriter _writer;
		private readonly string _componentName;
	}

	/// <summary>
	/// An event is written with the severity of its EventSeverity attribute, Information where it has none.
	/// </summary>
	public sealed class TextWriterLogger<TEvent> : TextWriterLogger, IComponentLogger<TEvent>
	{
		public TextWriterLogger(TextWriter writer, string componentName) : base(writer, componentName)
		{
		}

		public void Write(TEvent loggedEvent)
		{
			Write(GetSeverity(loggedEvent), loggedEvent.ToString());
		}

		public void Write(string message, TEvent loggedEvent)
		{
			Write(GetSeverity(loggedEvent), loggedEvent + ": " + message);
		}

		private static EventSeverity GetSeverity(TEvent loggedEvent)
		{
			var attribute = typeof(TEvent).GetField(loggedEvent.ToString())?.GetCustomAttributes(typeof(EventSeverityAttribute), false).Cast<EventSeverityAttribute>().FirstOrDefault();
			return attribute?.Severity ?? EventSeverity.Information;
		}
	}
}
