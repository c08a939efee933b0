/*
 * Supplies the design-time dialog for picking an image URL, changing only the dialog caption of
 * the standard ASP.NET image URL editor; every other member just calls the base implementation.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Web.UI;
using System.Web.UI.Design;

namespace RalviNex.baseClasses
{
	internal class belraNix_ImageUrlEditor : ImageUrlEditor
	{
		/// <summary>
		/// Title shown on the URL picker dialog.
		/// </summary>
		protected override string Caption
		{
			get
			{
				return "Select Image URL - belraNix Date Picker";
			}
		}

		protected override string Filter
		{
			get
			{
				return base.Filter;
			}
		}

		public override bool IsDropDownResizable
		{
			get
			{
				return base.IsDropDownResizable;
			}
		}

		protected override UrlBuilderOptions Options
		{
			get
			{
				return base.Options;
			}
		}

		/// <summary>
		/// Defers to the base editor, which supplies the dialog and the edited value.
		/// </summary>
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			return base.EditValue(context, provider, value);
		}

		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return base.GetEditStyle(context);
		}

		public override bool GetPaintValueSupported(ITypeDescriptorContext context)
		{
			return base.GetPaintValueSupported(context);
		}

		public override void PaintValue(PaintValueEventArgs e)
		{
			base.PaintValue(e);
		}
	}
}
