/*
 * Shows per-operating-system view counts for the current project as a read-only grid that can be
 * sent to a pie chart. When a project is loaded, BeginLoadProject starts a background download
 * from the secure service URL, passing the project's live-help key and the base class's from/to
 * date filters. Each returned XML node is handed to LoadNode, which fills one row by matching
 * attribute names to the column names set up in LoadColumns. SortOnOpened then orders the rows by
 * ViewCount, and the chart properties pick OperatingSystem for the X axis and ViewPercentage as
 * the graphed value.
 */
using System;
using System.Windows.Forms;
using System.Xml;
using System.ComponentModel;
using System.Windows.Forms.DataVisualization.Charting;
using TELTATRO.AppKit;
using TELTATRO.GridViewEditorKit;
using Client.Service.FeedbackExplorer;
using TELTATRO.XmlKit;
using TELTATRO.CoreKit;


namespace TELTATRO.FeedbackExplorerGridViewEditorKit {
    public class FeedbackExplorerOSStatisticsGridViewEditor :
        FeedbackExplorerGridViewEditor {
        override public string RegistryRoot {
            get {
                return @"FeedbackExplorerOSStatisticsGridViewEditor";
            }
        }

        override public string TypeLabel {
            get {
                return @"Operating Systems";
            }
        }

        public override bool CanSendToCharting
        {
            get
            {
                return true;
            }
        }

        protected override SeriesChartType ChartDefaultType
        {
            get
            {
                return SeriesChartType.Pie; 
            }
        }

        protected override string ChartAxisXTitle
        {
            get
            {
                return "Operating System Name";
            }
        }

        /// <summary>
        /// This must match the Name given to the first column in LoadColumns, so renaming one
        /// without the other breaks the link between the grid and the chart axis.
        /// </summary>
        protected override string ChartAxisXValueColumn
        {
            get
            {
                return "OperatingSystem";
            }
        }

        public FeedbackExplorerOSStatisticsGridViewEditor() {
            HelpSystemCSHID = "Operating_System_Statistics_Window";
        }

        protected override void Dispose(bool disposing) {
            base.Dispose(disposing);
        }

        public override void Init() {
            base.Init();
        }

        protected override void InitInfoBar() {
            InfoBar.InfoText = "This view lets you see which operating systems are being used to view your online output.";
        }

        /// <summary>
        /// Fills one grid row from one XML node by reading, for every column, the attribute whose
        /// name equals the column's Name and converting it according to the column's ValueType. For
        /// example, ViewPercentage is a float column, so an attribute value of 37.5 is read as a
        /// double and cast to 37.5f. The OperatingSystem column has no numeric or date type, so it
        /// falls through to the string read.
        /// </summary>
        protected override void LoadNode(XmlNode node, DataGridViewRow row) {
            foreach (DataGridViewColumn gcol in row.DataGridView.Columns) {
                // The fallback arguments are -1 for int, 0.0 for the floating and decimal types,
                // DateTime.MinValue for dates and the empty string for everything else.
                if (gcol.ValueType == typeof(int))
                    row.Cells[gcol.Name].Value =
                        XmlNodeWrapper.GetAttributeInt(node, gcol.Name, -1);
                else if (gcol.ValueType == typeof(double))
                    row.Cells[gcol.Name].Value =
                        XmlNodeWrapper.GetAttributeDouble(node, gcol.Name, 0.0);
                else if (gcol.ValueType == typeof(float))
                    row.Cells[gcol.Name].Value =
                        (float)XmlNodeWrapper.GetAttributeDouble(node, gcol.Name, 0.0);
                else if (gcol.ValueType == typeof(decimal))
                    row.Cells[gcol.Name].Value =
                        (decimal)XmlNodeWrapper.GetAttributeDouble(node, gcol.Name, 0.0);
                else if (gcol.ValueType == typeof(DateTime))
                    row.Cells[gcol.Name].Value =
                        XmlNodeWrapper.GetAttributeDateTime(node, gcol.Name, DateTime.MinValue);
                else
                    row.Cells[gcol.Name].Value =
                        XmlNodeWrapper.GetAttributeString(node, gcol.Name, "");
            }
        }

        /// <summary>
        /// This relies on the ViewCount column from LoadColumns. Because that column holds int
        /// values, the sort compares numbers, so 120 views ranks above 95 instead of below it as
        /// text would.
        /// </summary>
        protected override void SortOnOpened() {
            // sort descending by view count.
            GridView.Sort(GridView.Columns["ViewCount"],
                ListSortDirection.Descending);
        }

        /// <summary>
        /// Column Names are also the XML attribute names that LoadNode reads and the keys used by
        /// SortOnOpened and the chart properties, so they must all stay in step.
        /// </summary>
        protected override void LoadColumns(GridViewPaneView view) {
            view.Columns.Add(new DataGridViewTextBoxColumn {
                DefaultCellStyle = new DataGridViewCellStyle(),
                HeaderText = @"Operating System",
                Name = @"OperatingSystem",
                Resizable = DataGridViewTriState.True,
                AutoSizeMode = DataGridViewAutoSizeColumnMode.NotSet,
                ReadOnly = true
            });
            view.Columns.Add(new DataGridViewTextBoxColumn {
                DefaultCellStyle = new DataGridViewCellStyle(),
                HeaderText = S.Get(64, "View Count"),
                Name = @"ViewCount",
                Resizable = DataGridViewTriState.True,
                AutoSizeMode = DataGridViewAutoSizeColumnMode.NotSet,
                ValueType = typeof(int),
                ReadOnly = true
            });
            // This column is typed float, so LoadNode reads it through the double branch and casts
            // it. Unlike View Count, its header text is not passed through S.Get.
            view.Columns.Add(new DataGridViewTextBoxColumn {
                DefaultCellStyle = new DataGridViewCellStyle(),
                HeaderText = "View Percentage",
                Name = @"ViewPercentage",
                Resizable = DataGridViewTriState.True,
                AutoSizeMode = DataGridViewAutoSizeColumnMode.NotSet,
                ValueType = typeof(float),
                ReadOnly = true,
                Tag = "percent"
            });

            LoadFillerColumn(view);

            // Only ViewPercentage is named as a graph column; ViewCount is left out.
            view.GraphColumns = new StringList("ViewPercentage");
        }

        public override void BeginLoadProject() {
            base.BeginLoadProject();

            // After the base call, a null mProject means there is nothing to query, so the grid is
            // emptied instead of starting a download.
            if (mProject == null) {
                LoadEmpty();
                return;
            }

            var url = mProject.CreateServiceUrlSecure();

            // The worker receives the secure service URL, the project's live-help key and the
            // current from/to filters, and BeginDownloadDocument then starts it.
            CustomBackgroundWorker w = new GetOSStatisticsCustomBackgroundWorker(ExecContext,
                url,
                mProject.LiveHelpKey,
                mFromDateTimeFilter,
                mToDateTimeFilter);

            BeginDownloadDocument(w);
        }

        protected override bool OnEditPropertiesCommand(CommandContext cc) {
            return true;
        }
    }
}
