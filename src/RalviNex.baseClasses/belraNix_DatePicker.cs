using System.ComponentModel;
using System.Drawing.Design;
using System.Web.UI;

namespace RalviNex.baseClasses
{
	/// <summary>
	/// The belraNix Date Picker: the date check and conversion of CheckValidDate, with an image
	/// URL that the designer edits through belraNix_ImageUrlEditor.
	/// </summary>
	public class belraNix_DatePicker : CheckValidDate
	{
		[Editor(typeof(belraNix_ImageUrlEditor), typeof(UITypeEditor))]
		[UrlProperty]
		public string ImageUrl
		{
			get { return ViewState["ImageUrl"] == null ? string.Empty : (string)ViewState["ImageUrl"]; }
			set { ViewState["ImageUrl"] = value; }
		}

		protected override void RenderContents(HtmlTextWriter writer)
		{
			writer.AddAttribute(HtmlTextWriterAttribute.Src, ResolveClientUrl(ImageUrl));
			writer.RenderBeginTag(HtmlTextWriterTag.Img);
			writer.RenderEndTag();
		}
	}
}
