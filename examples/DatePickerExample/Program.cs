using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.IO;
using System.Web.UI;
using RalviNex.baseClasses;

namespace DatePickerExample
{
	/// <summary>
	/// Checks and converts a typed date with the belraNix Date Picker, prints its HTML and the
	/// editor that the designer opens on its ImageUrl.
	/// mono DatePickerExample.exe DATE FORMAT SEPARATOR [STARTYEAR] [ENDYEAR]
	/// </summary>
	class Program
	{
		static int Main(string[] args)
		{
			if (args.Length < 3)
			{
				Console.Error.WriteLine("usage: mono DatePickerExample.exe DATE FORMAT SEPARATOR [STARTYEAR] [ENDYEAR]");
				return 2;
			}
			string strStartYear = args.Length > 3 ? args[3] : "1900";
			string strEndYear = args.Length > 4 ? args[4] : "2100";

			belraNix_DatePicker picker = new belraNix_DatePicker();
			picker.ImageUrl = "images/calendar.gif";

			Console.WriteLine("CheckDateIsValid: " + picker.CheckDateIsValid(args[0], args[1], args[2], strStartYear, strEndYear));
			Console.WriteLine("SetDateWithFormatSpecified: " + picker.SetDateWithFormatSpecified(args[0], args[1], args[2], strStartYear, strEndYear).ToString("yyyy-MM-dd"));

			StringWriter html = new StringWriter();
			picker.RenderControl(new HtmlTextWriter(html));
			Console.WriteLine("HTML: " + html);

			object editor = TypeDescriptor.GetProperties(picker)["ImageUrl"].GetEditor(typeof(UITypeEditor));
			Console.WriteLine("ImageUrl editor: " + editor.GetType().FullName);
			return 0;
		}
	}
}
