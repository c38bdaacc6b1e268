/*
 * Shows per-browser view counts for the current project as a read-only grid that can be sent to a
 * pie chart. BeginLoadProject starts a background download of browser statistics from the secure
 * service URL, using the project's live-help key and the base class's from/to date filters. Each
 * returned XML node becomes one row through LoadNode, which reads attributes named after the
 * columns built in LoadColumns. SortOnOpened ranks the rows by ViewCount, BrowserID supplies the
 * chart's X values and ViewPercentage supplies the graphed values. Several overrides only call
 * their base.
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
    public class FeedbackExplorerBrowserStatisticsGridViewEditor :
        FeedbackExplorerGridViewEditor {

            protected override void LoadSettings() {
                base.LoadSettings();
            }

            override public string RegistryRoot {
                get {
                    return @"FeedbackExplorerBrowserStatisticsGridViewEditor";
                }
            }

            override public string TypeLabel {
                get {
                    return @"Browsers";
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
                    return "Browser Name";
                }
            }

            /// <summary>
            /// This must match the Name of the first column in LoadColumns. That column is headed
            /// Browser Name but named BrowserID, and only the name counts here and in LoadNode.
            /// </summary>
            protected override string ChartAxisXValueColumn
            {
                get
                {
                    return "BrowserID";
                }
            }

            public FeedbackExplorerBrowserStatisticsGridViewEditor() {
                HelpSystemCSHID = "Browser_Statistics_Window";
            }

            protected override void Dispose(bool disposing) {
                base.Dispose(disposing);
            }

            public override void Init() {
                base.Init();
            }

            protected override void InitInfoBar() {
                InfoBar.InfoText = "This view lets you see which browsers are being used to view your online output.";
            }

            /// <summary>
            /// Each column's Name is also the XML attribute read for it, converted according to the
            /// column's ValueType. For example, a node with ViewCount="42" and
            /// ViewPercentage="12.5" gives an int 42 and a float 12.5f. BrowserID has no numeric or
            /// date type, so it is read as a string.
            /// </summary>
            protected override void LoadNode(XmlNode node, DataGridViewRow row) {
                foreach (DataGridViewColumn gcol in row.DataGridView.Columns) {
                    // The fallback arguments are -1 for int, 0.0 for the floating and decimal
                    // types, DateTime.MinValue for dates and the empty string for text.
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
            /// ViewCount holds int values, which makes this a numeric sort, so 1000 views ranks
            /// above 999 rather than below it as text would.
            /// </summary>
            protected override void SortOnOpened() {
                // sort descending by view count.
                GridView.Sort(GridView.Columns["ViewCount"],
                              ListSortDirection.Descending);
            }
            /// <summary>
            /// These Names must stay in step with the attribute names in the downloaded XML, with
            /// SortOnOpened and with ChartAxisXValueColumn.
            /// </summary>
            protected override void LoadColumns(GridViewPaneView view) {
                view.Columns.Add(new DataGridViewTextBoxColumn {
                    DefaultCellStyle = new DataGridViewCellStyle(),
                    HeaderText = "Browser Name",
                    Name = @"BrowserID",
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
                // This column is typed float, so LoadNode takes the double branch and casts the
                // result.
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

            // A null mProject after the base call means no project is loaded, so the grid is
            // emptied and no request is made.
            if (mProject == null) {
                LoadEmpty();
                return;
            }

            var url = mProject.CreateServiceUrlSecure();

            // This differs from the operating-system view only in the worker type; the URL, key
            // and both date filters are passed the same way.
            CustomBackgroundWorker w = new GetBrowserStatisticsCustomBackgroundWorker(ExecContext,
                url,
                mProject.LiveHelpKey,
                mFromDateTimeFilter,
                mToDateTimeFilter);

            BeginDownloadDocument(w);
        }

            protected override bool OnEditPropertiesCommand(CommandContext cc) {
                return true;
            }

            protected override void BuildStandardToolStripItems(ToolStrip strip) {
                base.BuildStandardToolStripItems(strip);
            }

            public override bool OnCommand(CommandContext cc) {
                return base.OnCommand(cc);
            }
        }
}
