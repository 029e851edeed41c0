using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using Teldevex.Galrivik.ApplicationLayer.StandVis;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace StandVis.Tests
{
	/// <summary>
	/// Runs the program as a user starts it and answers its windows from a timer.
	/// </summary>
	internal static class App
	{
		public static readonly string ConfigHome = Path.Combine(Path.GetTempPath(), "standvis-tests-" + Guid.NewGuid().ToString("N"));

		static App()
		{
			// The configuration file goes to the user's application-data folder; keep it apart.
			Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", ConfigHome);
		}

		public static string Data(string name)
		{
			return Path.Combine(Path.GetDirectoryName(new Uri(typeof(App).Assembly.CodeBase).LocalPath), "TestData", name);
		}

		/// <summary>
		/// Runs StandVisMain with these arguments; while the main window shows, runs the action,
		/// then closes the window.
		/// </summary>
		public static void Run(string[] args, Action<MainForm> whileShown)
		{
			Exception error = null;
			Timer waiting = When<MainForm>(mf =>
			{
				try { whileShown(mf); }
				catch (Exception ex) { error = ex; }
				mf.Close();
			});
			try
			{
				typeof(MainForm).Assembly.GetType("Teldevex.Galrivik.ApplicationLayer.StandVis.StandVisMain")
					.GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { args });
			}
			catch (TargetInvocationException ex)
			{
				ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
			}
			waiting.Dispose();
			// Windows the main window owned (e.g. the diagram list) are left open by Mono.
			foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
				form.Dispose();
			if (error != null)
				ExceptionDispatchInfo.Capture(error).Throw();
		}

		/// <summary>
		/// Runs the action once a visible form of type T shows, e.g. to answer a modal dialog.
		/// </summary>
		public static Timer When<T>(Action<T> action) where T : Form
		{
			Timer timer = new Timer { Interval = 50 };
			timer.Tick += delegate
			{
				T form = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible);
				if (form == null)
					return;
				timer.Dispose();
				action(form);
			};
			timer.Start();
			return timer;
		}

		public static T Find<T>(Control parent, string name = null) where T : Control
		{
			foreach (Control c in parent.Controls)
			{
				if (c is T && (name == null || c.Name == name))
					return (T)c;
				T found = Find<T>(c, name);
				if (found != null)
					return found;
			}
			return null;
		}

		public static ToolStripItem MenuItem(ToolStrip strip, params string[] path)
		{
			ToolStripItemCollection items = strip.Items;
			ToolStripItem item = null;
			foreach (string text in path)
			{
				item = items.Cast<ToolStripItem>().First(i => i.Text.Replace("&", "") == text);
				items = (item as ToolStripDropDownItem)?.DropDownItems;
			}
			return item;
		}

		public static T Field<T>(object o, string name)
		{
			return (T)typeof(FileDialog).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
		}

		/// <summary>
		/// Answers the next file dialog: types the file name the function gives and presses
		/// Open/Save, or presses Cancel for null.
		/// </summary>
		public static void AnswerFileDialog(Func<FileDialog, string> answer)
		{
			Type form = typeof(CommonDialog).GetNestedType("DialogForm", BindingFlags.NonPublic);
			Action<Form> act = f =>
			{
				FileDialog d = (FileDialog)form.GetField("owner", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(f);
				string name = answer(d);
				if (name != null)
					Field<ComboBox>(d, "fileNameComboBox").Text = name;
				Field<Button>(d, name == null ? "cancelButton" : "openSaveButton").PerformClick();
			};
			typeof(App).GetMethod("When").MakeGenericMethod(form).Invoke(null, new object[] { act });
		}
	}
}
