/*
 * Thin wrapper that passes this kit's type to StringManager, so numeric ids resolve against this
 * kit's string table, with the supplied default text.
 */
using TELTATRO.CoreKit;

namespace TELTATRO.FeedbackExplorerGridViewEditorKit
{
	abstract class S : StringManager
	{
		public static string Get(int id, string s)
		{
			return StringManager.Get(typeof(S), id, s);
		}
	}
}
