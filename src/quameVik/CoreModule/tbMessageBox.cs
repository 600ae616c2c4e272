/*
 * Shows a WinForms-style message box as an NSAlert: the MessageBoxButtons value picks which
 * DialogResult values become alert buttons, in order, and the pressed button's position maps back
 * to its DialogResult.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using AppKit;
using quameVik.CoreFoundation;

namespace quameVik.CoreModule
{
	public static class tbMessageBox
	{
		static readonly Dictionary<MessageBoxButtons, DialogResult[]> Answers = new Dictionary<MessageBoxButtons, DialogResult[]>
		{
			{ MessageBoxButtons.OK, new[] { DialogResult.OK } },
			{ MessageBoxButtons.OKCancel, new[] { DialogResult.OK, DialogResult.Cancel } },
			{ MessageBoxButtons.YesNo, new[] { DialogResult.Yes, DialogResult.No } },
			{ MessageBoxButtons.YesNoCancel, new[] { DialogResult.Yes, DialogResult.No, DialogResult.Cancel } },
			{ MessageBoxButtons.RetryCancel, new[] { DialogResult.Retry, DialogResult.Cancel } },
			{ MessageBoxButtons.AbortRetryIgnore, new[] { DialogResult.Abort, DialogResult.Retry, DialogResult.Ignore } },
		};

		public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
		{
			// A MessageBoxButtons value missing from the table throws KeyNotFoundException here.
			DialogResult[] answers = Answers[buttons];
			NSAlert alert = new NSAlert { MessageText = caption, InformativeText = text };
			// Error maps to Critical, Warning to Warning, and every other icon to Informational.
			alert.AlertStyle = icon == MessageBoxIcon.Error ? NSAlertStyle.Critical : icon == MessageBoxIcon.Warning ? NSAlertStyle.Warning : NSAlertStyle.Informational;
			foreach (DialogResult answer in answers)
			{
				// Titles are the enum names, so OKCancel adds OK then Cancel, and pressing Cancel
				// returns 1001, index 1, DialogResult.Cancel.
				alert.AddButton(answer.ToString());
			}
			// The first button returns 1000 (NSAlertFirstButtonReturn), the next 1001, and so on.
			return answers[alert.RunModal() - 1000];
		}

		public static void LogException(string text, string where)
		{
			Common.LogException(text, where);
		}
	}
}
