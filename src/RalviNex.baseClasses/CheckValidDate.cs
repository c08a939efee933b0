/*
 * Checks a date string typed into a date picker against a chosen layout and year range, and turns
 * it into a DateTime, falling back to today's date when the check fails. CheckDateIsValid splits
 * the text into day, month and year and stores them in the instance fields. It maps the month
 * through MonthInDigit, then confirms via IsValidDateFormat that the text rebuilds exactly, before
 * applying year, length and days-in-month rules. SetDateWithFormatSpecified runs that check first,
 * and FormatDate then reads the same fields, so they must be filled before FormatDate runs. Every
 * method catches its own exceptions and reports failure through its return value.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Text.RegularExpressions;

namespace RalviNex.baseClasses
{
	public abstract class CheckValidDate : System.Web.UI.WebControls.WebControl
	{
		/// <summary>
		/// Month text as typed once MonthInDigit accepts it, or "-1" when it does not; the
		/// days-in-month switch matches on this text.
		/// </summary>
		string _strMonthString = string.Empty;
		string _strToday = string.Empty;
		string _strDAY = string.Empty;
		string _strMONTH = string.Empty;
		string _strYEAR = string.Empty;
		/// <summary>
		/// Month number 1 to 12 from MonthInDigit, or -1 as the rejection marker.
		/// </summary>
		int _intMonthDigit;
		DateTime _dtDateAfterCheck;

		DateTime DateAfterCheck
		{
			get { return _dtDateAfterCheck; }
			set { _dtDateAfterCheck = value; }
		}

		protected CheckValidDate()
		{
		}

		/// <summary>
		/// Returns true only when every check passes; a failing check or any exception, such as a
		/// non-numeric day or StartYear, yields false. Example: "05/03/2024" with "dd/MM/yyyy",
		/// "/", "1900" and "2100" splits into 05, 03 and 2024, maps to month 3 and rebuilds to the
		/// same text. It passes because day 5 falls in a 31-day month.
		/// </summary>
		public bool CheckDateIsValid(string DatePickerControlValue, string DateFormatAs, string Separator, string StartYear, string EndYear)
		{
			bool bo_CheckDate = false;

			try
			{
				if (DatePickerControlValue == "")
				{
					bo_CheckDate = false;
				}
				else
				{
					string[] strArr;

					if (Separator != "/")
					{
						// With a non-slash separator, runs of two or more spaces collapse to one
						// and every space becomes a slash, so "05 Mar 2024" splits into 05, Mar
						// and 2024.
						strArr = (Regex.Replace(DatePickerControlValue, @"\s{2,}", " ").Replace(" ", "/")).Split(new string[] { "/" }, StringSplitOptions.RemoveEmptyEntries);
					}
					else
					{
						strArr = (Regex.Replace(DatePickerControlValue, @"\s{2,}", "")).Split(new string[] { "/" }, StringSplitOptions.RemoveEmptyEntries);
					}
					if (strArr.Length > 3 || strArr.Length < 3)
					{
						bo_CheckDate = false;
					}
					else
					{
						// The format's first letter decides the order: a leading d puts the day
						// first and anything else puts the month first; the year is always the
						// third part.
						_strDAY = DateFormatAs.Substring(0, 1).ToLower() == "d" ? strArr[0] : strArr[1];
						_strMONTH = DateFormatAs.Substring(0, 1).ToLower() == "d" ? strArr[1] : strArr[0];
						_strYEAR = strArr[2];

						MonthInDigit(_strMONTH);
					}
				}

				if (_strMonthString == "-1" || _intMonthDigit == -1)
				{
					bo_CheckDate = false;
				}
				else
				{
					// Rebuilding the text from the parsed parts rejects unpadded input: day "5" is
					// padded to "05", so "5/03/2024" no longer matches and fails.
					if (IsValidDateFormat(DatePickerControlValue, DateFormatAs) == false)
					{
						bo_CheckDate = false;
					}
					else
					{
						if (_strYEAR.Length > 4 || _strYEAR.Length < 4 || CheckIntExists(_strYEAR) == false)
						{
							bo_CheckDate = false;
						}
						else
						{
							if ((Convert.ToInt32(_strYEAR) < int.Parse(StartYear)) || (Convert.ToInt32(_strYEAR) > int.Parse(EndYear)))
							{
								bo_CheckDate = false;
							}
							else
							{
								if (_strDAY.Length > 2 || _strDAY.Length < 1)
								{
									bo_CheckDate = false;
								}
								else
								{
									if ((_strMonthString == "February") || (_strMonthString == "02") || (_strMonthString == "Feb"))
									{
										if (Convert.ToInt32(_strDAY) > 0 && Convert.ToInt32(_strDAY) < 29)
										{
											bo_CheckDate = true;
										}
										else if (Convert.ToInt32(_strDAY) == 29)
										{
											// Gregorian leap rule: 2024 and 2000 allow the 29th,
											// 1900 does not.
											if (Convert.ToInt32(_strYEAR) % 4 == 0 && Convert.ToInt32(_strYEAR) % 100 != 0 || Convert.ToInt32(_strYEAR) % 400 == 0)
											{
												bo_CheckDate = true;
											}
											else
											{
												bo_CheckDate = false;
											}
										}
										else
										{
											bo_CheckDate = false;
										}
									}
									else
									{
										// The labels repeat MonthInDigit's spellings, so any month
										// it accepts other than February lands in the 31-day or
										// the 30-day group.
										switch (_strMonthString)
										{
											case "January":
											case "01":
											case "Jan":
											case "March":
											case "03":
											case "Mar":
											case "May":
											case "05":
											case "July":
											case "07":
											case "Jul":
											case "August":
											case "08":
											case "Aug":
											case "October":
											case "10":
											case "Oct":
											case "December":
											case "12":
											case "Dec": 
												if (Convert.ToInt32(_strDAY) < 1 || Convert.ToInt32(_strDAY) > 31)
												{
													bo_CheckDate = false;
												}
												else
												{
													bo_CheckDate = true;
												}
												break;

											case "April":
											case "04":
											case "Apr":
											case "June":
											case "06":
											case "Jun":
											case "September":
											case "09":
											case "Sep":
											case "November":
											case "11":
											case "Nov":
												if (Convert.ToInt32(_strDAY) < 1 || Convert.ToInt32(_strDAY) > 30)
												{
													bo_CheckDate = false;
												}
												else
												{
													bo_CheckDate = true;
												}
												break;

											default:
												bo_CheckDate = false;
												break;
										}
									}
								}
							}
						}
					}
				}
			}
			catch
			{
				bo_CheckDate = false;
			}

			return bo_CheckDate;
		}

		/// <summary>
		/// For non-null input, returns true when the string parses as a 32-bit integer;
		/// Convert.ToInt32 throws on text like "20a4", and the catch falls back to int.TryParse,
		/// which also fails.
		/// </summary>
		internal bool CheckIntExists(string strValue)
		{
			bool blCheck = false;
			int i;
			try
			{
				if (Convert.ToInt32(strValue) == 0)
				{
					blCheck = true;
				}
				else if (int.TryParse(strValue, out i))
				{
					blCheck = true;
				}
				else
				{
					blCheck = false;
				}
			}
			catch
			{
				if (int.TryParse(strValue, out i))
				{
					blCheck = true;
				}
				else
				{
					blCheck = false;
				}
			}
			return blCheck;
		}

		/// <summary>
		/// Every branch builds the date from the same stored year, month number and day. An
		/// impossible date or a month of -1 makes the constructor throw, and the catch returns
		/// DateTime.Today.
		/// </summary>
		private DateTime FormatDate(string FormatAs)
		{
			DateTime dtIniDate = new DateTime();
			try
			{
				switch (FormatAs)
				{
					case "dd/MM/yyyy":
						FillZero();
						dtIniDate = new DateTime(int.Parse(_strYEAR), _intMonthDigit, int.Parse(_strDAY));

						break;
					case "MM/dd/yyyy":
						FillZero();
						dtIniDate = new DateTime(int.Parse(_strYEAR), _intMonthDigit, int.Parse(_strDAY));

						break;
					case "dd/MMM/yyyy":
						dtIniDate = new DateTime(Convert.ToInt32(_strYEAR), _intMonthDigit, Convert.ToInt32(_strDAY));

						break;
					case "MMM/dd/yyyy":
						dtIniDate = new DateTime(Convert.ToInt32(_strYEAR), _intMonthDigit, Convert.ToInt32(_strDAY));

						break;
					case "dd/MMMM/yyyy":
						dtIniDate = new DateTime(Convert.ToInt32(_strYEAR), _intMonthDigit, Convert.ToInt32(_strDAY));

						break;
					case "MMMM/dd/yyyy":
						dtIniDate = new DateTime(Convert.ToInt32(_strYEAR), _intMonthDigit, Convert.ToInt32(_strDAY));

						break;
					default:
						FillZero();
						dtIniDate = new DateTime(Convert.ToInt32(_strYEAR), _intMonthDigit, Convert.ToInt32(_strDAY));

						break;
				}
			}
			catch
			{
				dtIniDate = DateTime.Today;
			}
			return dtIniDate;
		}

		/// <summary>
		/// Left-pads a one-character day with a zero, so the rebuilt numeric text can match a
		/// two-digit day in the input.
		/// </summary>
		private void FillZero()
		{
			try
			{
				if (_strDAY.Length < 2)
				{
					_strDAY = "0" + _strDAY;
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Matching is case-sensitive and English only: "Mar" maps to 3, but "mar" falls to the
		/// default and marks the month as -1. May has one case label fewer because its short and
		/// full names are the same.
		/// </summary>
		private void MonthInDigit(string Month)
		{
			try
			{
				switch (Month)
				{
	case "January":case "01":case "Jan":
	_intMonthDigit = 1;
	_strMonthString = Month;
	break;
	case "February":case "02":case "Feb":
	_intMonthDigit = 2;
	_strMonthString = Month;
	break;
	case "March":case "03":case "Mar":
	_intMonthDigit = 3;
	_strMonthString = Month;
	break;
	case "April":case "04":case "Apr":
	_intMonthDigit = 4;
	_strMonthString = Month;
	break;
	case "May":case "05":
	_intMonthDigit = 5;
	_strMonthString = Month;
	break;
	case "June":case "06":case "Jun":
	_intMonthDigit = 6;
	_strMonthString = Month;
	break;
	case "July":case "07":case "Jul":
	_intMonthDigit = 7;
	_strMonthString = Month;
	break;
	case "August":case "08":case "Aug":
	_intMonthDigit = 8;
	_strMonthString = Month;
	break;
	case "September":case "09":case "Sep":
	_intMonthDigit = 9;
	_strMonthString = Month;
	break;
	case "October":case "10":case "Oct":
	_intMonthDigit = 10;
	_strMonthString = Month;
	break;
	case "November":case "11":case "Nov":
	_intMonthDigit = 11;
	_strMonthString = Month;
	break;
	case "December":case "12":case "Dec":
	_intMonthDigit = 12;
	_strMonthString = Month;
	break;
	default:
	_intMonthDigit = -1;
	_strMonthString = "-1";
	break;
}
			}
			catch
			{
				_intMonthDigit = -1;
				_strMonthString = "-1";
			}
		}

		/// <summary>
		/// Named-month layouts are rebuilt with spaces and numeric ones with slashes. A
		/// three-letter layout takes the first three letters of the typed name, so "05 March 2024"
		/// rebuilds as "05 Mar 2024" and fails. An unknown format leaves TempDate empty, so a
		/// non-empty value never matches.
		/// </summary>
		private bool IsValidDateFormat(string DatePickerControlValue, string FormatAs)
		{
			string TempDate;
			bool blResult = false;
			try
			{
				TempDate = string.Empty;
				switch (FormatAs)
				{
					case "dd/MM/yyyy":
						FillZero();
						TempDate = _strDAY + "/" + _strMONTH + "/" + _strYEAR;
						break;
					case "MM/dd/yyyy":
						FillZero();
						TempDate = ((_intMonthDigit.ToString().Length != 1) ? _intMonthDigit.ToString() : "0" + _intMonthDigit.ToString()) + "/" + _strDAY + "/" + _strYEAR;
						break;
					case "dd/MMM/yyyy":
						TempDate = _strDAY + " " + _strMonthString.Substring(0, 3) + " " + _strYEAR;
						break;
					case "MMM/dd/yyyy":
						TempDate = _strMonthString.Substring(0, 3) + " " + _strDAY + " " + _strYEAR;
						break;
					case "dd/MMMM/yyyy":
						TempDate = _strDAY + " " + _strMonthString + " " + _strYEAR;
						break;
					case "MMMM/dd/yyyy":
						TempDate = _strMonthString + " " + _strDAY + " " + _strYEAR;
						break;
					default:
						break;
				}
				if (DatePickerControlValue == TempDate)
				{
					blResult = true;
				}
			}
			catch
			{
			}
			return blResult;
		}

		/// <summary>
		/// When the check fails, the fields are reloaded with today's day, month and year, so the
		/// FormatDate call below builds today's date; otherwise it uses the parts the check just
		/// parsed.
		/// </summary>
		public DateTime SetDateWithFormatSpecified(string DatePickerControlValue, string DateFormatAs, string Separator, string StartYear, string EndYear)
		{
			try
			{
				if (CheckDateIsValid(DatePickerControlValue, DateFormatAs, Separator, StartYear, EndYear) == false)
				{
					_strDAY = DateTime.Today.ToString("dd");
					_strMONTH = DateTime.Today.ToString("MM");
					_strYEAR = DateTime.Today.ToString("yyyy");
					MonthInDigit(_strMONTH);
				}
			}
			catch
			{
				_strDAY = DateTime.Today.ToString("dd");
				_strMONTH = DateTime.Today.ToString("MM");
				_strYEAR = DateTime.Today.ToString("yyyy");
				MonthInDigit(_strMONTH);
			}
			DateAfterCheck = FormatDate(DateFormatAs);
			return DateAfterCheck;
		}


	}
}
