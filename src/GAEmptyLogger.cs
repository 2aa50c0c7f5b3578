/// <summary>
/// Implements the logger contract with empty methods, so every log call is accepted and silently
/// discarded.
/// </summary>
public class GAEmptyLogger : IGALogger
{
	public GAEmptyLogger()
	{
	}

	public void log(string data)
	{
	}
	public void logStartRequest(string url)
	{
	}
	public void logSuccessfulRequest(string url)
	{
	}
	public void logFailedRequest(string url, string error)
	{
	}
}
