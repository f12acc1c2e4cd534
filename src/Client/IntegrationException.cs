/*
 * Exception type for integration client errors; it passes a message, and optionally a wrapped
 * cause, to Exception.
 */
using System;

namespace CALRIBEX.LANVARO.Integration.Client
{
    public class IntegrationException: Exception
    {
        public IntegrationException(string message) : base(message)
        {
        }
        public IntegrationException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
