/*
 * Stand-in for the application framework's live help ids (TELTATRO.LiveHelpKeyKit): the id of a
 * topic or of an output on the feedback server, encoded from the project key and the topic's
 * address so that the server can read both back.
 */
using System;
using System.Text;

namespace TELTATRO.LiveHelpKeyKit
{
	/// <summary>
	/// The id of one topic of a project's output.
	/// </summary>
	public class LiveHelpTopicEncryptedId
	{
		public LiveHelpTopicEncryptedId(string key, object output, string topicUrl, object options)
		{
			Encoded = Convert.ToBase64String(Encoding.UTF8.GetBytes(key + "\n" + topicUrl));
		}

		public string Encoded { get; private set; }
	}

	/// <summary>
	/// The id of a project's output.
	/// </summary>
	public class LiveHelpOutputEncryptedId
	{
		public LiveHelpOutputEncryptedId(string key, object output)
		{
			Encoded = Convert.ToBase64String(Encoding.UTF8.GetBytes(key));
		}

		public string Encoded { get; private set; }
	}
}
