/*
 * Exception-reporting contract that takes an exception or a message with optional string
 * parameters, plus an Init call.
 */
using System;
using System.Collections.Generic;

namespace NorraZo.Core.Interfaces.Services
{
	public interface IExceptionService
	{
		void HandleException(Exception exception, Dictionary<string, string> parameters = null);

        void HandleException(string errorMessage, Dictionary<string, string> parameters = null);

		void Init();
	}
}
