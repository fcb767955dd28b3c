/*
 * Adds a localized design-time verb to the designed control; invoking it shows an about box for
 * that component.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms.Design;

namespace C1.Win.ElteRo 
{
	/// <summary>
	/// Designer designer for ElteRo.
	/// </summary>
	class ReportDesignerDesigner : ControlDesigner
	{
		public override void Initialize(IComponent component)
		{
			// Base setup runs first so that Component is bound before ShowAboutBox passes it on.
			base.Initialize (component);

			string verb = C1.Util.Localization.C1Localizer.GetString("About ElteRo...");
			this.Verbs.Add(new DesignerVerb(verb, new EventHandler(ShowAboutBox)));
		}

		private void ShowAboutBox(object sender, EventArgs e)
		{
			ProviderInfo.ShowAboutBox(this.Component);
		}
	}
}
