/// <summary>
/// Contract for a logger that takes raw messages and request start, success and failure events
/// keyed by URL.
/// </summary>
interface IGALogger {
	void log (string data);
	void logStartRequest (string url);
	void logSuccessfulRequest (string url);
	void logFailedRequest (string url,string error);
}
