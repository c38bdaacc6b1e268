/*
 * Stand-in for the application framework's application (TELTATRO.AppKit): StartUpShared refuses to
 * start past ExpiresOn, shows the splash, runs InitShared and registers the file extensions;
 * RunEditor shows the main window (Title, Icon, the editor's menus, a Help menu with the guides
 * and the About box) and opens the files named on the command line whose type is registered.
 * Images are read from the program's Resources folder, icons from embedded resources; a missing
 * image is a blank placeholder.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;
using TELTATRO.CheckForUpdatesKit;
using TELTATRO.CoreKit;

namespace TELTATRO.AppKit
{
	/// <summary>
	/// The running application.
	/// </summary>
	public class Application
	{
		private Form mSplash;

		public static Application Shared { get; private set; }

		#region Properties

		public virtual string RegistryRoot
		{
			get { return "Application"; }
		}

		public virtual string Title
		{
			get { return System.Windows.Forms.Application.ProductName; }
		}

		public virtual string AboutImageFile
		{
			get { return null; }
		}

		public virtual string SplashImageFile
		{
			get { return null; }
		}

		public virtual ReleaseStatus ReleaseStatus
		{
			get { return ReleaseStatus.Final; }
		}

		public bool RunSplash { get; set; }
		public bool SupportsLocalization { get; set; }
		public bool SupportsLocalizationEditor { get; set; }
		public DateTime? ExpiresOn { get; set; }
		public Icon Icon { get; set; }
		public CheckForUpdatesController CheckForUpdatesController { get; set; }
		public IUrl StartPageUrl { get; set; }
		public IUrl GettingStartedGuideUrl { get; set; }
		public IUrl UserForumsUrl { get; set; }
		public IUrl DebugReportUrl { get; set; }

		private readonly List<Url> mHelpGuides = new List<Url>();

		public List<Url> HelpGuides
		{
			get { return mHelpGuides; }
		}

		#endregion

		#region Start-up

		protected virtual void RegisterFileExtensions()
		{
		}

		protected virtual void InitShared()
		{
			mHelpGuides.Clear();
		}

		/// <summary>
		/// Applies the application's settings before its window opens.
		/// </summary>
		public void StartUpShared()
		{
			Shared = this;
			if (ExpiresOn.HasValue && DateTime.Now > ExpiresOn.Value)
			{
				UA.ReportException(string.Format("This version of {0} expired on {1}.", Title, ExpiresOn.Value.ToShortDateString()));
				Environment.Exit(1);
			}
			if (RunSplash && SplashImageFile != null)
			{
				Image image = LoadImage(SplashImageFile);
				mSplash = new Form() { FormBorderStyle = FormBorderStyle.None, StartPosition = FormStartPosition.CenterScreen, ShowInTaskbar = false, ClientSize = image.Size, BackgroundImage = image };
				mSplash.Show();
				System.Windows.Forms.Application.DoEvents();
			}
			InitShared();
			RegisterFileExtensions();
		}

		/// <summary>
		/// Shows the main window with the editor until it is closed.
		/// </summary>
		public void RunEditor(Editor editor)
		{
			Form form = new Form() { Text = Title, Icon = Icon, Size = new Size(1024, 720), StartPosition = FormStartPosition.CenterScreen };
			MenuStrip menu = new MenuStrip();
			editor.Dock = DockStyle.Fill;
			editor.MenuStrip = menu;
			form.Controls.Add(editor);
			form.Controls.Add(menu);
			form.MainMenuStrip = menu;
			editor.Init();
			editor.BuildMenuStrip(menu);

			ToolStripMenuItem help = new ToolStripMenuItem("&Help");
			foreach (Url guide in mHelpGuides)
			{
				Url url = guide;
				help.DropDownItems.Add(guide.Title, null, delegate { OpenGuide(url); });
			}
			help.DropDownItems.Add(new ToolStripSeparator());
			help.DropDownItems.Add("&About " + Title, null, delegate { ShowAbout(form); });
			menu.Items.Add(help);

			form.Shown += delegate
			{
				if (mSplash != null)
					mSplash.Close();
				string[] args = Environment.GetCommandLineArgs();
				for (int i = 1; i < args.Length; i++)
					if (File.Exists(args[i]) && IsRegistered(args[i]))
						editor.Open(new Url(Path.GetFullPath(args[i])));
			};
			editor.Run();
			System.Windows.Forms.Application.Run(form);
		}

		/// <summary>
		/// True when the file's type is registered for a program.
		/// </summary>
		private static bool IsRegistered(string path)
		{
			using (RegistryKey key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\Classes\" + Path.GetExtension(path)))
				return key != null;
		}

		#endregion

		#region Help

		private void OpenGuide(Url guide)
		{
			try
			{
				FileSystem.SendFile("default", new Url(ResolvePath(guide.ToString())));
			}
			catch (Exception ex)
			{
				UA.ReportException(string.Format("Unable to open {0}:\n\n{1}", guide.Title, ex.Message));
			}
		}

		private void ShowAbout(Form owner)
		{
			using (Dialog about = new Dialog() { Text = "About " + Title, FormBorderStyle = FormBorderStyle.FixedDialog, MinimizeBox = false, MaximizeBox = false })
			{
				Image image = LoadImage(AboutImageFile);
				about.ClientSize = new Size(Math.Max(image.Width, 300) + 24, image.Height + 100);
				about.Controls.Add(new PictureBox() { Image = image, Bounds = new Rectangle(12, 12, image.Width, image.Height) });
				about.Controls.Add(new Label() { Text = Title + "\nVersion " + System.Windows.Forms.Application.ProductVersion, Bounds = new Rectangle(12, image.Height + 20, 300, 40) });
				Button ok = new Button() { Name = "mOK", Text = SharedStrings.DialogOK, Bounds = new Rectangle(about.ClientSize.Width - 87, about.ClientSize.Height - 35, 75, 23) };
				about.Controls.Add(ok);
				about.AcceptButton = ok;
				about.CancelButton = ok;
				about.Run(owner);
			}
		}

		#endregion

		#region Resources

		/// <summary>
		/// Turns "resources:X" into the path of X in the program's Resources folder.
		/// </summary>
		internal static string ResolvePath(string file)
		{
			if (file.StartsWith("resources:"))
				return Path.Combine(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources"), file.Substring("resources:".Length));
			return file;
		}

		internal static Image LoadImage(string file)
		{
			string path = file == null ? null : ResolvePath(file);
			return path != null && File.Exists(path) ? Image.FromFile(path) : new Bitmap(300, 200);
		}

		#endregion
	}

	/// <summary>
	/// Resources shared by the application's parts.
	/// </summary>
	public class ApplicationResources
	{
		private static readonly ApplicationResources mShared = new ApplicationResources();

		public static ApplicationResources Shared
		{
			get { return mShared; }
		}

		/// <summary>
		/// The icon embedded beside the anchor type as "Namespace.Name.ico".
		/// </summary>
		public Icon GetSharedIcon(Type anchor, string name)
		{
			using (Stream s = anchor.Assembly.GetManifestResourceStream(anchor.Namespace + "." + name + ".ico"))
				return s == null ? null : new Icon(s);
		}
	}
}

namespace TELTATRO.CheckForUpdatesKit
{
	/// <summary>
	/// Stand-in for the update check, which reaches the maker's servers: it only keeps the
	/// settings key it is given.
	/// </summary>
	public class CheckForUpdatesController
	{
		public CheckForUpdatesController(string registryRoot)
		{
			RegistryRoot = registryRoot;
		}

		public string RegistryRoot { get; private set; }
	}
}

namespace TELTATRO.LiveHelpCommonKit
{
	/// <summary>
	/// Marks the kit's namespace, of which the project uses nothing.
	/// </summary>
	internal static class KitInfo
	{
	}
}

namespace TELTATRO.XmlStylesKit
{
	/// <summary>
	/// Marks the kit's namespace, of which the project uses nothing.
	/// </summary>
	internal static class KitInfo
	{
	}
}
