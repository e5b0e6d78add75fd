/*
 * Exposes the syntax editor control to UI Automation as a framework-element peer that reports a
 * custom control type and a fixed class name, so automation clients can identify it.
 */
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using Infragistics.Controls.Editors;

namespace Infragistics.AutomationPeers
{
	public class XamSyntaxEditorAutomationPeer : FrameworkElementAutomationPeer
	{
		public XamSyntaxEditorAutomationPeer(XamSyntaxEditor owner): base(owner)
		{

		}

		protected override AutomationControlType GetAutomationControlTypeCore()
		{
			return AutomationControlType.Custom;
			 
		}

		protected override string GetClassNameCore()
		{
			return "XamSyntaxEditor";
		}
	}
}
