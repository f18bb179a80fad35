/*
 * Stand-in for the Facebook SDK for Unity's result interfaces (IResult, ILoginResult,
 * IGraphResult) and one plain result class answering them.
 */
using System.Collections.Generic;

namespace Facebook.Unity
{
	public interface IResult
	{
		string Error { get; }
		IDictionary<string, object> ResultDictionary { get; }
		string RawResult { get; }
		bool Cancelled { get; }
	}

	public interface ILoginResult : IResult
	{
		AccessToken AccessToken { get; }
	}

	public interface IGraphResult : IResult
	{
		IList<object> ResultList { get; }
	}

	internal class FacebookResult : ILoginResult, IGraphResult
	{
		public string Error { get; private set; }
		public IDictionary<string, object> ResultDictionary { get; private set; }
		public string RawResult { get; private set; }
		/// <summary>
		/// Always false in this stub, unlike the Facebook SDK, where a log-in the user dismisses
		/// comes back with Cancelled set to true.
		/// </summary>
		public bool Cancelled { get { return false; } }
		public AccessToken AccessToken { get; private set; }
		public IList<object> ResultList { get { return null; } }

		public FacebookResult(string error, AccessToken accessToken, Dictionary<string, object> result)
		{
			Error = error;
			AccessToken = accessToken;
			ResultDictionary = result;
			RawResult = result == null ? null : System.Text.Json.JsonSerializer.Serialize(result);
		}
	}
}
