using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace DALVITIX.Tests
{
	// runs a command through the stand-in host (RevitHost) in this process; a timer answers the dialogs as a person would
	static class HostRun
	{
		internal static string Example(string name)
		{
			// Walks up from the output folder, so any build depth finds examples/. Throws if no
			// ancestor has the file.
			for (DirectoryInfo d = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); d != null; d = d.Parent)
				if (File.Exists(Path.Combine(d.FullName, "examples", name)))
					return Path.Combine(d.FullName, "examples", name);
			throw new FileNotFoundException(name);
		}

		internal static string TempDir()
		{
			// A random name per call keeps tests from sharing files.
			string dir = Path.Combine(Path.GetTempPath(), "dalvitix-" + Path.GetRandomFileName());
			Directory.CreateDirectory(dir);
			return dir;
		}

		// each answer gets every open dialog once and returns true when it has dealt with it
		internal static int Run(string[] args, params Func<Form, bool>[] answers)
		{
			HashSet<Form> done = new HashSet<Form>();
			// A Windows Forms timer ticks on the UI thread, so it answers only while the host is
			// pumping messages, as under a modal dialog.
			Timer timer = new Timer { Interval = 200 };
			timer.Tick += (s, e) => {
				// The list is copied because answers open and close forms during the loop.
				foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
					if (f.Visible && !done.Contains(f) && answers.Any(a => a(f)))
						done.Add(f);
			};
			timer.Start();
			try {
				return RevitHost.Program.Main(args);
			}
			finally {
				// The timer is stopped here so it cannot answer a later test's dialogs.
				timer.Stop();
				timer.Dispose();
			}
		}

		internal static T Find<T>(Control c, string name) where T : Control
		{
			// Searches nested controls too. First throws when the name is missing, so a renamed
			// control fails the test.
			return c.Controls.Find(name, true).OfType<T>().First();
		}

		internal static void Set(Control c, string name, string text)
		{
			Find<Control>(c, name).Text = text;
		}

		internal static void Click(Control c, string name)
		{
			Find<Button>(c, name).PerformClick();
		}

		// the text of Mono's message box
		internal static string MessageText(Form f)
		{
			// This reads a non-public field. If the field is renamed, GetField returns null and
			// the call throws.
			return (string)f.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(f);
		}
	}
}
