/*
 * Lets the user choose a date filter either as a custom range, where each end can be left open, or
 * as a named preset, and reports the choice as a preset plus concrete from/to times. The caller
 * sets the Initial* properties and FilterEnabled before showing the dialog. OnDialogInit pushes
 * those values into the controls, and OnUpdateUI keeps enabled states and picker captions in step
 * with the radio buttons and checkboxes. Afterwards the caller reads DateFilterPreset,
 * FromDateTime and ToDateTime, and presets are turned into fixed times by DateFilterDialogItemList
 * only when those properties are read.
 */
using System;
using System.Windows.Forms;
using TELTATRO.AppKit;

namespace TELTATRO.FeedbackExplorerGridViewEditorKit {
    public partial class DateFilterDialog : Dialog {
        /// <summary>
        /// This is the format the pickers show while their end of the range is checked; it is the
        /// same format the designer sets initially.
        /// </summary>
        const string mDateTimeFormat = "MMMM dd, yyyy - h:mm:ss tt";

        /// <summary>
        /// A value of Custom makes OnDialogInit restore the range controls; any other value selects
        /// that preset in the list.
        /// </summary>
        DateFilterPreset mInitialDateFilterPreset;

        DateTime? mInitialFromDateTime = null;
        DateTime? mInitialToDateTime = null;

        public DateFilterPreset InitialDateFilterPreset
        {
            get
            {
                return mInitialDateFilterPreset;
            }
            set
            {
                mInitialDateFilterPreset = value;
            }
        }

        public DateTime? InitialFromDateTime
        {
            get
            {
                return mInitialFromDateTime;
            }
            set
            {
                mInitialFromDateTime = value;
            }
        }

        public DateTime? InitialToDateTime
        {
            get
            {
                return mInitialToDateTime;
            }
            set
            {
                mInitialToDateTime = value;
            }
        }

        /// <summary>
        /// This reads and writes the checkbox directly, so a value set before the dialog is shown
        /// survives OnDialogInit, which never touches mEnabled.
        /// </summary>
        public bool FilterEnabled
        {
            get
            {
                return mEnabled.Checked;
            }
            set
            {
                mEnabled.Checked = value;
            }
        }

        /// <summary>
        /// Returns Custom whenever the range option is chosen; otherwise it returns the list's
        /// selection, even when the filter checkbox is off.
        /// </summary>
        public DateFilterPreset DateFilterPreset
        {
            get
            {
                if (mRange.Checked)
                {
                    return DateFilterPreset.Custom;
                }
                return (DateFilterPreset)GetControl(mPresetList);
            }
        }

        /// <summary>
        /// Null means no lower bound, which happens when the range option is chosen with its From
        /// picker unchecked, or when neither option is chosen. For example, with Range chosen, From
        /// unchecked and To checked at noon, From is null and To is noon.
        /// </summary>
        public DateTime? FromDateTime
        {
            get
            {
                DateTime? val = null;

                if (mRange.Checked)
                {
                    if (mFromDateTime.Checked)
                    {
                        val = mFromDateTime.Value;
                    }
                    else
                    {
                        val = null;
                    }
                }
                else if (mPreset.Checked)
                {
                    // convert the preset value to a fixed value.
                    DateFilterPreset preset = (DateFilterPreset)GetControl(mPresetList);

                    // The preset is converted on every read of this property, not when the dialog
                    // closes.
                    val = DateFilterDialogItemList.GetFromFromPreset(preset);
                }
                return val;
            }
        }

        /// <summary>
        /// Mirrors FromDateTime: null means no upper bound, and a preset is converted through
        /// GetToFromPreset on each read.
        /// </summary>
        public DateTime? ToDateTime
        {
            get
            {
                DateTime? val = null;
                if (mRange.Checked)
                {
                    if (mToDateTime.Checked)
                    {
                        val = mToDateTime.Value;
                    }
                    else
                    {
                        val = null;
                    }
                }
                else if (mPreset.Checked)
                {
                    // convert the preset value to a fixed value.
                    DateFilterPreset preset = (DateFilterPreset)GetControl(mPresetList);

                    val = DateFilterDialogItemList.GetToFromPreset(preset);
                }
                return val;
            }
        }

        public DateFilterDialog() {
            InitializeComponent();

            HelpSystemCSHID = "Date_Filter_Dialog";
        }

        public override void InitLocalizedStrings() {
            base.InitLocalizedStrings();

            mOK.Text = SharedStrings.DialogOK;
            mCancel.Text = SharedStrings.DialogCancel;

            mRange.Text = S.Get(22, "Range:");
            mPreset.Text = S.Get(23, "Preset:");

            label1.Text = S.Get(34, "From:");
            label2.Text = S.Get(53, "To:");

            mEnabled.Text = S.Get(62, "Enable filter");

            groupBox1.Text = S.Get(81, "Filter Settings");
            this.Text = S.Get(82, "Date Filter");

        }

        protected override void OnDialogInit(EventArgs e) {
            base.OnDialogInit(e);

            // Defaults are applied first: range mode with both ends open, and Today preselected in
            // the list so the preset option always has a selection to show.
            mRange.Checked = true;
            mFromDateTime.Checked = false;
            mToDateTime.Checked = false;

            // date preset
            AddList(mPresetList, new DateFilterDialogItemList(false, false), true);
            SetControl(mPresetList, DateFilterPreset.Today);

            // fixed dialog values passed into this dialog, or null.
            if (InitialDateFilterPreset == DateFilterPreset.Custom)
            {
                mRange.Checked = true;
                if (InitialFromDateTime != null)
                {
                    mFromDateTime.Checked = true;
                    SetControl(mFromDateTime, InitialFromDateTime);
                }
                if (InitialToDateTime != null)
                {
                    mToDateTime.Checked = true;
                    SetControl(mToDateTime, InitialToDateTime);
                }
            }
            else
            {
                // Both radio buttons sit in groupBox1, so checking Preset here clears the Range
                // check made above.
                mPreset.Checked = true;
                SetControl(mPresetList, InitialDateFilterPreset);
            }

        }

        protected override bool OnControlClicked(Control c) {
            return base.OnControlClicked(c);
        }

        protected override void OnDialogVisible(EventArgs e) {
            base.OnDialogVisible(e);
        }

        protected override void OnValidateInput(System.ComponentModel.CancelEventArgs e) {
            base.OnValidateInput(e);
        }

        /// <summary>
        /// When From is unchecked, the format becomes the localized text wrapped in single quotes,
        /// which the picker shows as literal text instead of a date; the same applies to To.
        /// </summary>
        protected override void OnUpdateUI(Control c) {
            // Clearing the checkbox disables the whole group box and every range and preset
            // control inside it.
            groupBox1.Enabled = FilterEnabled;
            if (mFromDateTime.Checked)
                mFromDateTime.CustomFormat = mDateTimeFormat;
            else
                mFromDateTime.CustomFormat = string.Format(@"'{0}'", S.Get(20, "The beginning of time"));
            if (mToDateTime.Checked)
                mToDateTime.CustomFormat = mDateTimeFormat;
            else
                mToDateTime.CustomFormat = string.Format(@"'{0}'", S.Get(21, "Now"));

            // The range pickers and labels are enabled only while Range is chosen, and the preset
            // list only while Preset is chosen.
            label1.Enabled = mRange.Checked;
            label2.Enabled = mRange.Checked;
            mFromDateTime.Enabled = mRange.Checked;
            mToDateTime.Enabled = mRange.Checked;
            mPresetList.Enabled = mPreset.Checked;

            base.OnUpdateUI(c);
        }
    }
}
