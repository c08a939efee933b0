/*
 * Tests the date check and conversion that belraNix_DatePicker inherits, and the designer editor
 * and img markup of its ImageUrl property. Each case builds a new picker, so no state carries over
 * between tests.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.IO;
using System.Web.UI;
using System.Web.UI.Design;
using RalviNex.baseClasses;
using Xunit;

namespace Tests
{
	public class DatePickerTests
	{
		/// <summary>
		/// The default year range, 1800 to 2100, is wide enough for every date in the valid cases
		/// below.
		/// </summary>
		static bool Check(string value, string format, string separator, string startYear = "1800", string endYear = "2100")
		{
			return new belraNix_DatePicker().CheckDateIsValid(value, format, separator, startYear, endYear);
		}

		[Theory]
		[InlineData("05/03/2020", "dd/MM/yyyy", "/")]
		[InlineData("03/05/2020", "MM/dd/yyyy", "/")]
		[InlineData("12 Jan 2024", "dd/MMM/yyyy", " ")]
		[InlineData("Jan 12 2024", "MMM/dd/yyyy", " ")]
		[InlineData("12 January 2024", "dd/MMMM/yyyy", " ")]
		[InlineData("January 12 2024", "MMMM/dd/yyyy", " ")]
		public void CheckDateIsValid_AcceptsAValidDateInEachFormat(string value, string format, string separator)
		{
			Assert.True(Check(value, format, separator));
		}

		[Fact]
		public void CheckDateIsValid_AppliesTheDayMonthAndYearRules()
		{
			// These cases apply the Gregorian leap-year rule. 2024 is divisible by 4, and 2000 is
			// divisible by 400, so both have 29 February. 2023 is not divisible by 4. 1900 is
			// divisible by 100 but not by 400, so it has no 29 February.
			Assert.True(Check("29/02/2024", "dd/MM/yyyy", "/"));
			Assert.True(Check("29/02/2000", "dd/MM/yyyy", "/"));
			Assert.False(Check("29/02/2023", "dd/MM/yyyy", "/"));
			Assert.False(Check("29/02/1900", "dd/MM/yyyy", "/"));
			Assert.False(Check("31/04/2020", "dd/MM/yyyy", "/"));
			// The date itself is valid, but 2020 falls outside the given 2021 to 2030 range, so
			// the check fails.
			Assert.False(Check("05/03/2020", "dd/MM/yyyy", "/", "2021", "2030"));
			// A dd field needs two digits, so a single-digit day is rejected.
			Assert.False(Check("5/03/2020", "dd/MM/yyyy", "/"));
			Assert.False(Check("12 Jax 2024", "dd/MMM/yyyy", " "));
			Assert.False(Check("", "dd/MM/yyyy", "/"));
		}

		[Fact]
		public void SetDateWithFormatSpecified_GivesTheDateOrToday()
		{
			Assert.Equal(new DateTime(2024, 1, 12), new belraNix_DatePicker().SetDateWithFormatSpecified("12 Jan 2024", "dd/MMM/yyyy", " ", "1800", "2100"));
			// 31 April does not exist, so the conversion returns today's date instead of throwing.
			Assert.Equal(DateTime.Today, new belraNix_DatePicker().SetDateWithFormatSpecified("31/04/2020", "dd/MM/yyyy", "/", "1800", "2100"));
		}

		[Fact]
		public void ImageUrl_OpensTheEditorAndRendersTheImage()
		{
			belraNix_DatePicker picker = new belraNix_DatePicker();
			picker.ImageUrl = "images/calendar.gif";

			object editor = TypeDescriptor.GetProperties(picker)["ImageUrl"].GetEditor(typeof(UITypeEditor));
			Assert.IsAssignableFrom<ImageUrlEditor>(editor);
			Assert.Equal("RalviNex.baseClasses.belraNix_ImageUrlEditor", editor.GetType().FullName);

			StringWriter html = new StringWriter();
			picker.RenderControl(new HtmlTextWriter(html));
			// A relative ImageUrl is expected to be written unchanged as the src attribute of a
			// self-closed img tag.
			Assert.Contains("<img src=\"images/calendar.gif\" />", html.ToString());
		}
	}
}
