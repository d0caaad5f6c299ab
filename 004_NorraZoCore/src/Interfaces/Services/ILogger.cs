/*
 * Logger contract initialized from an assembly, which hands out per-class loggers and writes info,
 * warning, error and fatal entries from text or exceptions.
 */
using System;
using System.Reflection;

namespace NorraZo.Core.Interfaces.Services
{
	public interface ILogger
	{
		void Initialize(Assembly assembly);

		ILogger GetCurrentClassLogger(string className);

		ILogger GetCurrentClassLogger(bool isBaseClass = false);

		void Info(string message);

        void Warn(string message);

		void Error(string message);

        void Error(Exception ex);

		void FatalError(string message);

		void FatalError(Exception ex);
	}
}
