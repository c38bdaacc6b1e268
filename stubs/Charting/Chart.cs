/*
 * Stand-in for the charting control: a small renderer in the charting namespace with just the
 * members the project calls, because Mono's charting assembly throws on them. DataBind fills each
 * series from the bound DataTable, one point per row. Painting on screen and Printing.PrintPaint
 * share one routine that draws the background, titles, plot area, series and legend plainly.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace System.Windows.Forms.DataVisualization.Charting
{
	/// <summary>How a series is drawn; the names are stored in settings.</summary>
	public enum SeriesChartType { Area, Bar, BoxPlot, Bubble, Column, Doughnut, Line, Pie, Point, Spline, SplineArea, StackedArea, StackedBar, StackedColumn, StepLine }
	/// <summary>How the chart background is filled.</summary>
	public enum GradientStyle { None, TopBottom }
	/// <summary>How a title's text is drawn.</summary>
	public enum TextStyle { Default, Shadow }
	/// <summary>The chart edge a title sits on.</summary>
	public enum Docking { Top, Bottom }

	/// <summary>The chart areas; the first one is drawn.</summary>
	public class ChartAreaCollection : List<ChartArea> { }
	/// <summary>The chart series.</summary>
	public class SeriesCollection : List<Series> { }
	/// <summary>The chart legends.</summary>
	public class LegendCollection : List<Legend> { }
	/// <summary>The points of a series.</summary>
	public class DataPointCollection : List<DataPoint> { }

	/// <summary>The chart titles.</summary>
	public class TitleCollection : List<Title>
	{
		/// <summary>Adds a title with the given text and returns it.</summary>
		public Title Add(string text)
		{
			Title t = new Title();
			t.Text = text;
			Add(t);
			return t;
		}
	}

	/// <summary>An axis: its title and font (null uses the chart's); the limits are kept, not drawn, as categories lie evenly.</summary>
	public class Axis
	{
		public string Title { get; set; }
		public Font TitleFont { get; set; }
		public double Interval { get; set; }
		public double Minimum { get; set; }
		public double Maximum { get; set; }
	}

	/// <summary>The 3D settings of an area (kept, not drawn).</summary>
	public class ChartArea3DStyle
	{
		public bool Enable3D { get; set; }
	}

	/// <summary>The plot area with its two axes; a transparent BackColor draws nothing.</summary>
	public class ChartArea
	{
		public Axis AxisX { get; } = new Axis();
		public Axis AxisY { get; } = new Axis();
		public string Name { get; set; }
		public Color BackColor { get; set; }
		public ChartArea3DStyle Area3DStyle { get; } = new ChartArea3DStyle();
	}

	/// <summary>A title docked at the top or the bottom of the chart.</summary>
	public class Title
	{
		public string Text { get; set; }
		/// <summary>Gets or sets the font; null uses the chart's font.</summary>
		public Font Font { get; set; }
		public TextStyle TextStyle { get; set; }
		/// <summary>Gets or sets the alignment; only its left, center or right part matters.</summary>
		public ContentAlignment Alignment { get; set; } = ContentAlignment.MiddleCenter;
		public Docking Docking { get; set; }
	}

	/// <summary>One bound point: its X label, Y value and legend text.</summary>
	public class DataPoint
	{
		/// <summary>Gets or sets the text the legend shows for this point (pie charts).</summary>
		public string LegendText { get; set; }
		internal string XLabel { get; set; }
		internal double YValue { get; set; }
	}

	/// <summary>A legend box (it owns nothing to dispose).</summary>
	public class Legend : IDisposable
	{
		public int ShadowOffset { get; set; }
		public void Dispose() { }
	}

	/// <summary>A series bound to one X and one Y column of the data source.</summary>
	public class Series : IDisposable
	{
		private readonly Dictionary<string, string> mCustomProperties = new Dictionary<string, string>();
		private Font mFont = Control.DefaultFont;

		public string Name { get; set; }
		public string XValueMember { get; set; }
		public string YValueMembers { get; set; }
		/// <summary>Gets or sets the label font (never null).</summary>
		public Font Font { get { return mFont; } set { mFont = value ?? Control.DefaultFont; } }
		public SeriesChartType ChartType { get; set; } = SeriesChartType.Column;
		/// <summary>Gets or sets the label; "#PERCENT{fmt}" shows each point's share of the total.</summary>
		public string Label { get; set; }
		public bool IsValueShownAsLabel { get; set; }
		public DataPointCollection Points { get; } = new DataPointCollection();

		/// <summary>Stores a custom property (kept, not drawn).</summary>
		public void SetCustomProperty(string name, string value)
		{
			mCustomProperties[name] = value;
		}

		/// <summary>Drops the points.</summary>
		public void Dispose()
		{
			Points.Clear();
		}

		/// <summary>Gets a point's label (its percentage or value), or null when none is shown.</summary>
		internal string LabelText(DataPoint p, double total)
		{
			if (Label != null && Label.StartsWith("#PERCENT"))
			{
				int a = Label.IndexOf('{'), b = Label.IndexOf('}');
				return (total == 0 ? 0 : Math.Abs(p.YValue) / total).ToString(a >= 0 && b > a ? Label.Substring(a + 1, b - a - 1) : "P");
			}
			return IsValueShownAsLabel ? p.YValue.ToString() : null;
		}
	}

	/// <summary>Draws the chart into a given rectangle, for printing and print preview.</summary>
	public class PrintingManager
	{
		private readonly Chart mChart;

		internal PrintingManager(Chart chart)
		{
			mChart = chart;
		}

		/// <summary>Draws the chart into position on g.</summary>
		public void PrintPaint(Graphics g, Rectangle position)
		{
			mChart.Draw(g, position);
		}
	}

	/// <summary>The chart control.</summary>
	public class Chart : Control
	{
		private static readonly Color[] mPalette = { Color.SteelBlue, Color.DarkOrange, Color.SeaGreen, Color.Firebrick, Color.MediumPurple, Color.Goldenrod, Color.Teal, Color.HotPink, Color.SlateGray, Color.OliveDrab };
		private readonly SeriesCollection mSeries = new SeriesCollection();

		public Color BackSecondaryColor { get; set; } = Color.White;
		public GradientStyle BackGradientStyle { get; set; }
		public ChartAreaCollection ChartAreas { get; } = new ChartAreaCollection();
		public TitleCollection Titles { get; } = new TitleCollection();
		public SeriesCollection Series { get { return mSeries; } }
		/// <summary>Gets the legends; any legend turns the legend box on.</summary>
		public LegendCollection Legends { get; } = new LegendCollection();
		/// <summary>Gets or sets the data source, a DataTable.</summary>
		public object DataSource { get; set; }
		public PrintingManager Printing { get; }

		/// <summary>Creates an empty, double-buffered chart.</summary>
		public Chart()
		{
			SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
			Printing = new PrintingManager(this);
		}

		/// <summary>Fills each series' points from the DataTable in DataSource, one per row in row order, and repaints.</summary>
		public void DataBind()
		{
			DataTable table = DataSource as DataTable;
			foreach (Series s in mSeries)
			{
				s.Points.Clear();
				if (table == null)
					continue;
				if (s.YValueMembers == null || !table.Columns.Contains(s.YValueMembers))
					throw new ArgumentException("Column '" + s.YValueMembers + "' is not in the data source.");
				bool hasX = s.XValueMember != null && table.Columns.Contains(s.XValueMember);
				for (int i = 0; i < table.Rows.Count; i++)
				{
					DataPoint p = new DataPoint();
					object y = table.Rows[i][s.YValueMembers];
					p.XLabel = hasX ? Convert.ToString(table.Rows[i][s.XValueMember]) : (i + 1).ToString();
					p.YValue = y == DBNull.Value ? 0 : Convert.ToDouble(y);
					s.Points.Add(p);
				}
			}
			Invalidate();
		}

		/// <summary>Paints the chart over the client area.</summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			Draw(e.Graphics, ClientRectangle);
		}

		/// <summary>Draws the whole chart into r: background, titles, legend, then the plot.</summary>
		internal void Draw(Graphics g, Rectangle r)
		{
			if (r.Width < 8 || r.Height < 8)
				return;
			GraphicsState state = g.Save();
			g.SetClip(r, CombineMode.Intersect);
			g.SmoothingMode = SmoothingMode.AntiAlias;
			using (Brush b = BackGradientStyle == GradientStyle.TopBottom ? (Brush)new LinearGradientBrush(r, BackColor, BackSecondaryColor, 90f) : new SolidBrush(BackColor))
				g.FillRectangle(b, r);
			Rectangle rest = Rectangle.Inflate(r, -8, -6);
			foreach (Title t in Titles)
				rest = DrawTitle(g, t, rest);
			bool pie = mSeries.Count > 0 && (mSeries[0].ChartType == SeriesChartType.Pie || mSeries[0].ChartType == SeriesChartType.Doughnut);
			if (Legends.Count > 0 && mSeries.Count > 0)
				rest = DrawLegend(g, Legends[0].ShadowOffset, pie, rest);
			if (rest.Width > 20 && rest.Height > 20 && mSeries.Count > 0)
			{
				if (pie)
					DrawPies(g, rest);
				else
					DrawPlot(g, ChartAreas.Count > 0 ? ChartAreas[0] : new ChartArea(), rest);
			}
			g.Restore(state);
		}

		private static Color Palette(int i, int alpha)
		{
			return Color.FromArgb(alpha, mPalette[i % mPalette.Length]);
		}

		private static StringFormat Format(StringAlignment h, StringAlignment v)
		{
			StringFormat sf = new StringFormat(StringFormatFlags.NoWrap);
			sf.Alignment = h;
			sf.LineAlignment = v;
			sf.Trimming = StringTrimming.EllipsisCharacter;
			return sf;
		}

		/// <summary>Draws a title at the top or bottom of rest and returns what is left.</summary>
		private Rectangle DrawTitle(Graphics g, Title t, Rectangle rest)
		{
			if (string.IsNullOrEmpty(t.Text))
				return rest;
			Font f = t.Font ?? Font;
			int h = (int)Math.Ceiling(g.MeasureString(t.Text, f).Height);
			bool bottom = t.Docking == Docking.Bottom;
			Rectangle box = new Rectangle(rest.X, bottom ? rest.Bottom - h : rest.Y, rest.Width, h);
			string a = t.Alignment.ToString();
			using (StringFormat sf = Format(a.EndsWith("Right") ? StringAlignment.Far : a.EndsWith("Left") ? StringAlignment.Near : StringAlignment.Center, StringAlignment.Center))
			using (SolidBrush shadow = new SolidBrush(Color.FromArgb(90, Color.Black)), text = new SolidBrush(ForeColor))
			{
				if (t.TextStyle == TextStyle.Shadow)
					g.DrawString(t.Text, f, shadow, new Rectangle(box.X + 2, box.Y + 2, box.Width, box.Height), sf);
				g.DrawString(t.Text, f, text, box, sf);
			}
			return new Rectangle(rest.X, bottom ? rest.Y : rest.Y + h + 4, rest.Width, rest.Height - h - 4);
		}

		/// <summary>Draws the legend box at the right of rest (series names, or a pie's point texts) and returns what is left.</summary>
		private Rectangle DrawLegend(Graphics g, int shadowOffset, bool pie, Rectangle rest)
		{
			List<string> texts = new List<string>();
			if (pie)
				mSeries[0].Points.ForEach(p => texts.Add(p.LegendText ?? p.XLabel));
			else
				mSeries.ForEach(s => texts.Add(s.Name));
			int lineH = Font.Height + 4, w = 0, h = Math.Min(texts.Count * lineH + 8, rest.Height);
			foreach (string s in texts)
				w = Math.Max(w, (int)g.MeasureString(s, Font).Width + 31);
			w = Math.Min(w, rest.Width / 3);
			Rectangle box = new Rectangle(rest.Right - w, rest.Y + (rest.Height - h) / 2, w, h);
			using (SolidBrush shadow = new SolidBrush(Color.FromArgb(70, Color.Black)), text = new SolidBrush(ForeColor))
			using (StringFormat sf = Format(StringAlignment.Near, StringAlignment.Center))
			{
				g.FillRectangle(shadow, box.X + shadowOffset, box.Y + shadowOffset, w, h);
				g.FillRectangle(Brushes.White, box);
				g.DrawRectangle(Pens.Gray, box);
				for (int i = 0; i < texts.Count && (i + 1) * lineH + 4 <= h; i++)
				{
					int y = box.Y + 4 + i * lineH;
					using (SolidBrush b = new SolidBrush(Palette(i, 255)))
						g.FillRectangle(b, box.X + 6, y + lineH / 2 - 5, 14, 10);
					g.DrawString(texts[i], Font, text, new Rectangle(box.X + 24, y, w - 28, lineH), sf);
				}
			}
			return new Rectangle(rest.X, rest.Y, rest.Width - w - 8, rest.Height);
		}

		/// <summary>Draws each series as a pie (or doughnut) side by side, a slice per point, then the slice labels.</summary>
		private void DrawPies(Graphics g, Rectangle rest)
		{
			float w = rest.Width / (float)mSeries.Count, d = Math.Min(w, rest.Height) - 16;
			for (int s = 0; s < mSeries.Count && d > 10; s++)
			{
				Series series = mSeries[s];
				double total = 0;
				series.Points.ForEach(p => total += Math.Abs(p.YValue));
				RectangleF pr = new RectangleF(rest.X + s * w + (w - d) / 2, rest.Y + (rest.Height - d) / 2, d, d);
				bool ring = series.ChartType == SeriesChartType.Doughnut;
				GraphicsState state = g.Save();
				using (GraphicsPath hole = new GraphicsPath())
				{
					hole.AddEllipse(RectangleF.Inflate(pr, -d / 4, -d / 4));
					if (ring)
						g.SetClip(hole, CombineMode.Exclude);
				}
				List<KeyValuePair<string, PointF>> labels = new List<KeyValuePair<string, PointF>>();
				float start = -90f;
				for (int i = 0; i < series.Points.Count && total > 0; i++)
				{
					float sweep = (float)(Math.Abs(series.Points[i].YValue) / total * 360);
					double mid = (start + sweep / 2) * Math.PI / 180, rad = d / 2 * (ring ? 0.75 : 0.62);
					string label = series.LabelText(series.Points[i], total);
					if (label != null && sweep > 0)
						labels.Add(new KeyValuePair<string, PointF>(label, new PointF((float)(pr.X + d / 2 + Math.Cos(mid) * rad), (float)(pr.Y + d / 2 + Math.Sin(mid) * rad))));
					using (SolidBrush b = new SolidBrush(Palette(i, 255)))
						g.FillPie(b, pr.X, pr.Y, d, d, start, sweep);
					g.DrawPie(Pens.White, pr.X, pr.Y, d, d, start, sweep);
					start += sweep;
				}
				g.Restore(state);
				using (StringFormat sf = Format(StringAlignment.Center, StringAlignment.Center))
					labels.ForEach(l => g.DrawString(l.Key, series.Font, Brushes.Black, l.Value, sf));
			}
		}

		/// <summary>Draws the axes, grid, labels and series of an X/Y plot; Bar and StackedBar lie horizontally.</summary>
		private void DrawPlot(Graphics g, ChartArea area, Rectangle rest)
		{
			int n = 0, sideBySide = 0;
			foreach (Series s in mSeries)
			{
				n = Math.Max(n, s.Points.Count);
				if (IsBar(s.ChartType) && !IsStacked(s.ChartType))
					sideBySide++;
			}
			// Each series stands on a base: the running sum of the stacked series before it, else zero.
			List<double[]> bases = new List<double[]>();
			double[] sum = new double[n];
			double lo = 0, hi = 0;
			foreach (Series s in mSeries)
			{
				bases.Add(IsStacked(s.ChartType) ? (double[])sum.Clone() : new double[n]);
				for (int i = 0; i < s.Points.Count; i++)
				{
					double top = bases[bases.Count - 1][i] + s.Points[i].YValue;
					lo = Math.Min(lo, top);
					hi = Math.Max(hi, top);
					if (IsStacked(s.ChartType))
						sum[i] = top;
				}
			}
			// The value grid step is 1, 2 or 5 times a power of ten, about five steps over the range.
			double step = hi > lo ? Math.Pow(10, Math.Floor(Math.Log10((hi - lo) / 5))) : 1, norm = (hi - lo) / 5 / step;
			step *= norm <= 1 ? 1 : norm <= 2 ? 2 : norm <= 5 ? 5 : 10;
			lo = Math.Floor(lo / step) * step;
			hi = Math.Max(Math.Ceiling(hi / step) * step, lo + step);
			List<string> ticks = new List<string>(), cats = new List<string>();
			for (int k = 0; lo + k * step <= hi + step / 2; k++)
				ticks.Add(Math.Round(lo + k * step, 10).ToString());
			for (int i = 0; i < n; i++)
				cats.Add(mSeries.Find(s => i < s.Points.Count).Points[i].XLabel);

			// The left side holds one axis' title and labels, the bottom the other's.
			bool horiz = mSeries[0].ChartType == SeriesChartType.Bar || mSeries[0].ChartType == SeriesChartType.StackedBar;
			Axis left = horiz ? area.AxisX : area.AxisY, bottom = horiz ? area.AxisY : area.AxisX;
			int labelH = Font.Height, leftW = 0, catW = 0;
			foreach (string s in horiz ? cats : ticks)
				leftW = Math.Max(leftW, (int)g.MeasureString(s, Font).Width + 1);
			foreach (string s in cats)
				catW = Math.Max(catW, (int)g.MeasureString(s, Font).Width + 7);
			leftW = Math.Min(leftW, rest.Width / 3);
			int leftTitleH = string.IsNullOrEmpty(left.Title) ? 0 : (left.TitleFont ?? Font).Height + 4;
			int bottomTitleH = string.IsNullOrEmpty(bottom.Title) ? 0 : (bottom.TitleFont ?? Font).Height + 4;
			Rectangle plot = Rectangle.FromLTRB(rest.X + leftTitleH + leftW + 6, rest.Y + labelH / 2, rest.Right - 10, rest.Bottom - labelH - 6 - bottomTitleH);
			if (plot.Width < 10 || plot.Height < 10 || n == 0)
				return;
			Func<double, double, PointF> map = (c, v) => horiz
				? new PointF((float)(plot.X + (v - lo) / (hi - lo) * plot.Width), (float)(plot.Y + c / n * plot.Height))
				: new PointF((float)(plot.X + c / n * plot.Width), (float)(plot.Bottom - (v - lo) / (hi - lo) * plot.Height));

			using (SolidBrush back = new SolidBrush(area.BackColor), text = new SolidBrush(ForeColor))
			using (StringFormat right = Format(StringAlignment.Far, StringAlignment.Center), below = Format(StringAlignment.Center, StringAlignment.Near))
			{
				g.FillRectangle(back, plot);
				for (int k = 0; k < ticks.Count; k++)
				{
					PointF a = map(0, lo + k * step);
					g.DrawLine(Pens.LightGray, a, map(n, lo + k * step));
					g.DrawString(ticks[k], Font, text, horiz ? new PointF(a.X, plot.Bottom + 3) : new PointF(plot.X - 4, a.Y), horiz ? below : right);
				}
				// Category labels are thinned to every k-th so they do not overlap.
				int every = Math.Max(1, (int)Math.Ceiling(n * (horiz ? labelH : catW) / (double)(horiz ? plot.Height : plot.Width)));
				for (int i = 0; i < n; i += every)
				{
					PointF c = map(i + 0.5, lo);
					g.DrawString(cats[i], Font, text, horiz ? new PointF(plot.X - 4, c.Y) : new PointF(c.X, plot.Bottom + 3), horiz ? right : below);
				}
				if (bottomTitleH > 0)
					g.DrawString(bottom.Title, bottom.TitleFont ?? Font, text, new RectangleF(plot.X, rest.Bottom - bottomTitleH, plot.Width, bottomTitleH), below);
				if (leftTitleH > 0)
				{
					GraphicsState state = g.Save();
					g.TranslateTransform(rest.X, plot.Y + plot.Height / 2f);
					g.RotateTransform(-90);
					g.DrawString(left.Title, left.TitleFont ?? Font, text, new RectangleF(-plot.Height / 2f, 0, plot.Height, leftTitleH), below);
					g.Restore(state);
				}
			}
			g.DrawLine(Pens.DimGray, map(0, 0), map(n, 0));
			g.DrawLine(Pens.Black, map(0, lo), map(n, lo));
			g.DrawLine(Pens.Black, map(0, lo), map(0, hi));
			for (int s = 0, bar = 0; s < mSeries.Count; s++)
				DrawSeries(g, mSeries[s], bases[s], s, map, sideBySide, IsBar(mSeries[s].ChartType) && !IsStacked(mSeries[s].ChartType) ? bar++ : 0);
		}

		private static bool IsStacked(SeriesChartType t)
		{
			return t == SeriesChartType.StackedArea || t == SeriesChartType.StackedBar || t == SeriesChartType.StackedColumn;
		}

		private static bool IsBar(SeriesChartType t)
		{
			return t == SeriesChartType.Bar || t == SeriesChartType.StackedBar || t == SeriesChartType.Column || t == SeriesChartType.StackedColumn || t == SeriesChartType.BoxPlot;
		}

		/// <summary>Draws one series on the plot by its chart type: bars, dots, a filled area or a line.</summary>
		private void DrawSeries(Graphics g, Series s, double[] bases, int index, Func<double, double, PointF> map, int sideBySide, int bar)
		{
			int n = s.Points.Count;
			SeriesChartType t = s.ChartType;
			PointF[] tops = new PointF[n], bottoms = new PointF[n];
			for (int i = 0; i < n; i++)
			{
				tops[i] = map(i + 0.5, bases[i] + s.Points[i].YValue);
				bottoms[n - 1 - i] = map(i + 0.5, bases[i]);
			}
			using (SolidBrush brush = new SolidBrush(Palette(index, IsBar(t) ? 255 : 190)))
			using (Pen pen = new Pen(Palette(index, 255), 2f))
			{
				if (IsBar(t))
				{
					float width = IsStacked(t) ? 0.8f : 0.8f / sideBySide, from = IsStacked(t) ? 0.1f : 0.1f + bar * width;
					for (int i = 0; i < n; i++)
					{
						PointF a = map(i + from, bases[i]), b = map(i + from + width, bases[i] + s.Points[i].YValue);
						RectangleF rect = RectangleF.FromLTRB(Math.Min(a.X, b.X), Math.Min(a.Y, b.Y), Math.Max(a.X, b.X), Math.Max(a.Y, b.Y));
						g.FillRectangle(brush, rect);
						g.DrawRectangle(Pens.DimGray, rect.X, rect.Y, rect.Width, rect.Height);
					}
				}
				else if (n < 2 || t == SeriesChartType.Point || t == SeriesChartType.Bubble)
				{
					float r = t == SeriesChartType.Bubble ? 9f : 4f;
					foreach (PointF p in tops)
						g.FillEllipse(brush, p.X - r, p.Y - r, 2 * r, 2 * r);
				}
				else
				{
					// Lines and areas share one outline: a curve, steps or straight segments.
					bool area = t == SeriesChartType.Area || t == SeriesChartType.SplineArea || t == SeriesChartType.StackedArea;
					List<PointF> steps = new List<PointF>();
					for (int i = 0; i < n; i++)
					{
						if (i > 0 && t == SeriesChartType.StepLine)
							steps.Add(new PointF(tops[i].X, tops[i - 1].Y));
						steps.Add(tops[i]);
					}
					using (GraphicsPath path = new GraphicsPath())
					{
						if (t == SeriesChartType.Spline || t == SeriesChartType.SplineArea)
							path.AddCurve(tops);
						else
							path.AddLines(steps.ToArray());
						if (area)
						{
							path.AddLines(bottoms);
							path.CloseFigure();
							g.FillPath(brush, path);
						}
						g.DrawPath(area ? Pens.DimGray : pen, path);
					}
				}
			}
		}
	}
}
