/*
 * Exception type carrying an optional error text reported by the web service.
 */
using System;

namespace IPictPlugin
{
	public class WebServiceException : Exception
	{
		public WebServiceException()
			: base()
		{
		}

		public WebServiceException(string message)
			: base(message)
		{
		}

	}
}
