/*
 * Wraps an NLog logger behind the app's ILogger interface: Initialize loads configuration from an
 * embedded nlog.config, and GetCurrentClassLogger names the one wrapped logger after an argument
 * or the calling class on the stack, returning this same object.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using NLog;
using NorraZo.Core.Interfaces.Services;
using ILogger = NorraZo.Core.Interfaces.Services.ILogger;

namespace IxvaLia.Core.Services
{
	public class Logger : ILogger
	{
		/// <summary>
		/// Unset until a GetCurrentClassLogger overload runs, so one of them must come before any
		/// log call.
		/// </summary>
		private NLog.ILogger logger;

		public void Initialize(Assembly assembly)
		{
			LogManager.Configuration = new NLog.Config.XmlLoggingConfiguration(
				System.Xml.XmlReader.Create(GetEmbeddedResourceStream(assembly, "nlog.config")), null);
		}

		public Logger()
		{
		}

		public void Info(string message)
		{
			logger.Info(message);
		}

		public void Warn(string message)
		{
			logger.Warn(message);
		}

		public void Error(string message)
		{
			logger.Error(message);
		}

		public void Error(Exception ex)
		{
			logger.Error(ex);
		}

		public void FatalError(string message)
		{
			logger.Fatal(message);
		}

		public void FatalError(Exception ex)
		{
			logger.Fatal(ex);
		}

		/// <summary>
		/// Gives a stream only when exactly one resource name ends with the file name, ignoring
		/// case; zero or several matches give null.
		/// </summary>
		public static Stream GetEmbeddedResourceStream(Assembly assembly, string resourceFileName) =>
			assembly.GetManifestResourceNames()
				.Where(x => x.EndsWith(resourceFileName, StringComparison.OrdinalIgnoreCase))
				.ToList().Count == 1
			? assembly.GetManifestResourceStream(assembly.GetManifestResourceNames()
				.Single(x => x.EndsWith(resourceFileName, StringComparison.OrdinalIgnoreCase)))
			: null;


		public ILogger GetCurrentClassLogger(string className)
		{
			if (!string.IsNullOrEmpty(className))
			{
				logger = LogManager.GetLogger(className);
				return this;
			}
			// An empty name passes true so the stack lookup skips this overload's own frame.
			return GetCurrentClassLogger(true);
		}

		public ILogger GetCurrentClassLogger(bool isBaseClass = false)
		{
			string currentClassName = "DefaultLogger";
			try
			{
				var stackTrace = new System.Diagnostics.StackTrace();
				// Frame 1 is the direct caller and frame 2 is one level further out; if reading
				// the frame throws, the logger falls back to DefaultLogger and records the
				// exception.
				if (!isBaseClass)
					currentClassName = stackTrace.GetFrame(1).GetMethod().ReflectedType.Name;
				else
					currentClassName = stackTrace.GetFrame(2).GetMethod().ReflectedType.Name;
			}
			catch (Exception ex)
			{
				logger = LogManager.GetLogger(currentClassName);
				Error(ex);
				return this;
			}
			logger = LogManager.GetLogger(currentClassName);
			return this;
		}
	}
}
