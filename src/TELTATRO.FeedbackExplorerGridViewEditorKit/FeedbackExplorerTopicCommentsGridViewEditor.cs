/*
 * The comments of one topic, shown on the Comments tab of a Topic View. It is the comments view
 * with the topic set, which narrows the download to that topic's comments.
 */
namespace TELTATRO.FeedbackExplorerGridViewEditorKit
{
	public class FeedbackExplorerTopicCommentsGridViewEditor : FeedbackExplorerCommentsGridViewEditor
	{
		public override string RegistryRoot
		{
			get { return "FeedbackExplorerTopicCommentsGridViewEditor"; }
		}

		public override string TypeLabel
		{
			get { return S.Get(134, "Topic Comments"); }
		}
	}
}
