/*
 * Thin wrappers that pass this class's type to StringManager, so numeric ids resolve against this
 * kit's string table, with the supplied default text.
 */
using TELTATRO.CoreKit;

namespace TELTATRO.FeedbackExplorerTopicEditorKit {
	abstract class LocalizedStrings : StringManager {
		public static string Get(int id, string s) {
			return (StringManager.Get(typeof(LocalizedStrings), id, s));
		}

		public static string Get(StringList langs, int id, string s) {
			return (StringManager.Get(langs, typeof(LocalizedStrings), id, s));
		}

		public static string GetSL(int id, string s) {
			return (StringManager.GetSL(typeof(LocalizedStrings), id, s));
		}
	}
}
