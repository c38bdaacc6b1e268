/*
 * Test support: one UI thread for every test, the feedback server stand-in on a free loopback
 * port with a copy of the sample project pointing at it, the main window's editor as the program
 * builds it, and the answering of modal dialogs from a timer.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using Client.Service.FeedbackExplorer;
using TELTATRO.AppKit;
using TELTATRO.CoreKit;
using TELTATRO.FeedbackExplorerMdiEditorKit;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FeedbackExplorer.Tests
{
	/// <summary>
	/// Runs test bodies on one UI thread and pumps its messages while waiting.
	/// </summary>
	static class Ui
	{
		static readonly BlockingCollection<Action> Queue = new BlockingCollection<Action>();

		static Ui()
		{
			Thread t = new Thread(() =>
			{
				SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
				foreach (Action a in Queue.GetConsumingEnumerable())
					a();
			});
			t.SetApartmentState(ApartmentState.STA);
			t.IsBackground = true;
			t.Start();
		}

		public static void Run(Action body)
		{
			Exception error = null;
			using (ManualResetEvent done = new ManualResetEvent(false))
			{
				Queue.Add(() =>
				{
					// A dialog that nothing answers would hang the run: it is closed, and the test fails.
					System.Windows.Forms.Timer watchdog = new System.Windows.Forms.Timer() { Interval = 60000 };
					watchdog.Tick += delegate
					{
						error = new TimeoutException("A modal dialog was left unanswered.");
						foreach (Form f in System.Windows.Forms.Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToArray())
							f.Close();
					};
					watchdog.Start();
					try { body(); }
					catch (Exception ex) { error = error ?? ex; }
					finally
					{
						watchdog.Dispose();
						foreach (Form f in System.Windows.Forms.Application.OpenForms.Cast<Form>().ToArray())
							f.Dispose();
						FeedbackExplorerFile.CurrentFile = null;
						done.Set();
					}
				});
				done.WaitOne();
			}
			if (error != null)
				throw new Exception(error.Message, error);
		}

		public static void WaitFor(Func<bool> condition)
		{
			DateTime end = DateTime.Now.AddSeconds(20);
			while (!condition())
			{
				if (DateTime.Now > end)
					throw new TimeoutException("The condition was not met in time.");
				System.Windows.Forms.Application.DoEvents();
				Thread.Sleep(10);
			}
		}

		/// <summary>
		/// Runs the message loop for a moment, so that it raises the application's Idle event.
		/// </summary>
		public static void Idle()
		{
			Form moment = new Form() { ShowInTaskbar = false };
			System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer() { Interval = 300 };
			timer.Tick += delegate { timer.Dispose(); moment.Close(); };
			timer.Start();
			System.Windows.Forms.Application.Run(moment);
		}

		/// <summary>
		/// Answers the next modal dialog that opens during the call.
		/// </summary>
		public static void Answer<T>(Action<T> answer) where T : Form
		{
			System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer() { Interval = 50 };
			timer.Tick += delegate
			{
				T form = System.Windows.Forms.Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible && f.Modal);
				if (form == null)
					return;
				timer.Dispose();
				answer(form);
			};
			timer.Start();
		}

		/// <summary>
		/// Every control of the type below the parent, in tree order.
		/// </summary>
		public static List<T> All<T>(Control parent) where T : Control
		{
			List<T> found = new List<T>();
			foreach (Control c in parent.Controls)
			{
				if (c is T)
					found.Add((T)c);
				found.AddRange(All<T>(c));
			}
			return found;
		}

		public static T Find<T>(Control parent, string name) where T : Control
		{
			return (T)parent.Controls.Find(name, true)[0];
		}

		public static void Click(Control parent, string name)
		{
			Find<Button>(parent, name).PerformClick();
		}

		/// <summary>
		/// Presses the button and gives the result the dialog closes with.
		/// </summary>
		public static DialogResult Press(Form dialog, string button)
		{
			Click(dialog, button);
			return ClosedWith(dialog);
		}

		/// <summary>
		/// Presses Escape in the dialog and gives the result it closes with.
		/// </summary>
		public static DialogResult Escape(Form dialog)
		{
			typeof(Form).GetMethod("ProcessDialogKey", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(dialog, new object[] { Keys.Escape });
			return ClosedWith(dialog);
		}

		/// <summary>
		/// The result the dialog closes with; a dialog left open is closed, so that the fault fails
		/// the test instead of hanging it.
		/// </summary>
		static DialogResult ClosedWith(Form dialog)
		{
			DialogResult result = dialog.DialogResult;
			if (result == DialogResult.None)
				dialog.Close();
			return result;
		}

		/// <summary>
		/// Answers the next question with Yes (mOK) or No (mCancel).
		/// </summary>
		public static void Confirm(bool yes)
		{
			Answer<Dialog>(d => Click(d, yes ? "mOK" : "mCancel"));
		}

		/// <summary>
		/// Runs or updates a command the way its tool strip item does.
		/// </summary>
		public static CommandContext Command(Editor owner, Command command, bool inUpdate = false, object argument = null)
		{
			CommandContext cc = new CommandContext(command, inUpdate) { Argument = argument };
			if (inUpdate)
				cc.LoadNewItems = true;
			CommandRouter.Route(owner, cc);
			return cc;
		}
	}

	/// <summary>
	/// The server stand-in with the sample data, and a project file pointing at it.
	/// </summary>
	class Server : IDisposable
	{
		readonly FeedbackServerStandIn.FeedbackServer mServer;

		public Server(int version = 3)
		{
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			string dir = AppDomain.CurrentDomain.BaseDirectory;
			mServer = new FeedbackServerStandIn.FeedbackServer(Path.Combine(dir, "SampleData.xml"), version);
			mServer.Start(port);
			ProjectPath = Path.Combine(Path.GetTempPath(), "fbtest" + port + ".fbconf");
			File.WriteAllText(ProjectPath, File.ReadAllText(Path.Combine(dir, "samples", "Sample.fbconf")).Replace(":8090/", ":" + port + "/"));
		}

		public string ProjectPath { get; private set; }

		public void Dispose()
		{
			mServer.Stop();
		}
	}

	/// <summary>
	/// The main window's editor in a window, as the program builds it.
	/// </summary>
	static class Program
	{
		public static FeedbackExplorerMdiEditor Start()
		{
			Form form = new Form() { Size = new System.Drawing.Size(1024, 768) };
			FeedbackExplorerMdiEditor mdi = new FeedbackExplorerMdiEditor() { Dock = DockStyle.Fill };
			form.Controls.Add(mdi);
			form.Show();
			mdi.Init();
			mdi.Run();
			return mdi;
		}

		/// <summary>
		/// Opens the project and waits for the Topics view to fill.
		/// </summary>
		public static T Open<T>(FeedbackExplorerMdiEditor mdi, Server server) where T : Editor
		{
			mdi.Open(new Url(server.ProjectPath));
			T view = (T)mdi.ActiveEditor;
			Loaded(view);
			return view;
		}

		public static T Show<T>(FeedbackExplorerMdiEditor mdi) where T : Editor
		{
			T view = (T)mdi.ShowView(typeof(T));
			Loaded(view);
			return view;
		}

		/// <summary>
		/// Waits until the view has a document.
		/// </summary>
		public static void Loaded(Editor view, System.Xml.XmlDocument before = null)
		{
			Ui.WaitFor(() => view.Document != null && view.Document != before);
			System.Windows.Forms.Application.DoEvents();
		}
	}
}
