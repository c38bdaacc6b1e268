/*
 * The comments of one topic, shown on the Comments tab of a Topic View. It is the comments view
 * with the topic set, which narrows the download to that topic's comments. Closing it closes the
 * Topic View, as the Rating tab's grid does.
 */
using TELTATRO.AppKit;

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

		protected override bool OnFileCloseCommand(CommandContext cc)
		{
			return ParentEditor.OnCommand(cc);
		}
	}
}
