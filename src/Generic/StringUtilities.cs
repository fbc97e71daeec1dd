namespace Generic {
    using System;
    using System.Web;
    using System.Collections;
    using System.Collections.Generic;
    using System.Windows.Forms;
    using System.IO;
    using System.Reflection;
    using GenericNS;
    using System.Xml;
    using System.Web.UI;
    using System.Web.UI.WebControls;

    #region classdetails
    /// <summary>
    /// string, file, list and formula utilities - all methods included now static.
    /// </summary>
    #endregion
	public class StringUtilities {
		
		public enum SideOfText { LEFT, RIGHT }

		public const string mszOROperator = " OR ";
		public const string mszANDOperator = " AND ";

		public static string[] sarrMonths = new string[] {"January", 
			"February", "March", "April", "May", "June", "July", 
			"August", "September", "October", 
			"November", "December"};

		public static string[] sarrDays = new string[] {"Monday", 
			"Tuesday", "Wednesday", "Thursday", "Friday", "Saturday", 
			"Sunday"};

		/// <summary>
		/// Shared by every caller in the process; GetConnectionString returns it as set, empty
		/// until something assigns it.
		/// </summary>
		public static string staticsConnectionString = "";
		public static int staticiOfficeId = -1;

		
		public static string GetConnectionString() {
			return staticsConnectionString;
		}

        #region doReverseString
        /// <summary>
        /// reverses the direction of a string.
        /// </summary>
        #endregion
        public static string doReverseString( string psInString )
        {
            // Null and empty both give an empty string, never null.
            if (null == psInString || "" == psInString)
            {
                return "";
            }

            char[] cArray = psInString.ToCharArray();
            Array.Reverse(cArray);
            return new string( cArray );

        }

        #region GetFileNamesOnly

        /// <summary>
        /// used d:\SiteFiles
        /// *.xml (the extension does appear to want a 3 letter extension defintion
        /// </summary>
        /// <param name="sDirectory"></param>
        /// <param name="sExtension"></param>
        /// <returns></returns>
        public static string[] GetFileNamesOnly(string sDirectory, string sExtension)
        {
            // Each returned name has the directory and separator removed and its last four
            // characters dropped, so "d:\SiteFiles\a.xml" gives "a". The directory must be passed
            // without a trailing separator, and any extension not of three letters is cut wrongly.
            String[] files = Directory.GetFiles(sDirectory, sExtension);
            int iCounter = 0;
            String sFilenamePart = "";
            foreach (String file in files)
            {
                sFilenamePart = file.Remove(0, sDirectory.Length + 1);
                files[iCounter] = sFilenamePart.Substring(0, sFilenamePart.Length - 4);
                iCounter++;
            }
            return files;
        }

        #endregion
        /// <summary>
        /// takes a string in the format : 12-Apr-2008 11:33:55 and returns 11:33
        /// </summary>
        /// <param name="psDateTimeString"></param>
        /// <returns></returns>
        public static string StripDateTimeStringToTimeOnly(string psDateTimeString) {
            string sTime = "";
            try { 
                // Takes five characters from index 12, so "12-Apr-2008 11:33:55" gives "11:33"; a
                // shorter string gives an empty result.
                sTime = psDateTimeString.Substring(12, 5);
            }
            catch {
                
            }
            return sTime;            
        }
		
		
		public static string Convert3CharacterMonthToNumeric(string psShort3CharMonthDate) {
			string[] aMonths = new string[12];
			aMonths[0] = "Jan";
			aMonths[1] = "Feb";
			aMonths[2] = "Mar";
			aMonths[3] = "Apr";
			aMonths[4] = "May";
			aMonths[5] = "Jun";
			aMonths[6] = "Jul";
			aMonths[7] = "Aug";
			aMonths[8] = "Sep";
			aMonths[9] = "Oct";
			aMonths[10] = "Nov";
			aMonths[11] = "Dec";

			int i = 1;
			string szNumericDateString = psShort3CharMonthDate;
			string szShort3CharMonthDate = psShort3CharMonthDate;
			// Stops at the first month name that changes the string, so "12-Apr-2008" gives
			// "12-04-2008"; with no match the input comes back unchanged.
			foreach(String month in aMonths) {
				szNumericDateString = psShort3CharMonthDate.Replace(month, i.ToString().PadLeft(2, '0'));
				if (szShort3CharMonthDate != szNumericDateString) {
					break;
				}
				i++;
			}
			return szNumericDateString;
		}

		public static string ConvertNumericMonthToCharacter(string psNumericDate) {
			if (psNumericDate == "") return "";
			string[] aMonths = new string[12];
			aMonths[0] = "Jan";
			aMonths[1] = "Feb";
			aMonths[2] = "Mar";
			aMonths[3] = "Apr";
			aMonths[4] = "May";
			aMonths[5] = "Jun";
			aMonths[6] = "Jul";
			aMonths[7] = "Aug";
			aMonths[8] = "Sep";
			aMonths[9] = "Oct";
			aMonths[10] = "Nov";
			aMonths[11] = "Dec";

			// Expects "dd-mm-yyyy"; characters 3 and 4 are the month, so "12-04-2008" gives
			// "12-Apr-2008". Any other layout throws or gives a wrong month.
			string szMonth = psNumericDate.Substring(3, 2);
			int iMonth = Convert.ToInt16(szMonth);
			return  psNumericDate.Substring(0, 3) + aMonths[iMonth - 1] + psNumericDate.Substring(5, 5);

		}

		/// <summary>
		/// Writes the text of a Word document (.docx), one line for each paragraph, to the text
		/// file, replacing it; a missing document throws.
		/// </summary>
		public static void ConvertWordFileToTextFile( string spWordFileName, string spTextFileName ) {
			SaveStringToFile(ReadAWordFileAndReturnInAString(spWordFileName), spTextFileName);
		}

		#region GetValuesOn
		/// <summary>
		/// this method takes an operator, and returns all of the string on
		/// the requested side.
		/// IE ( x > 12, ">", RIGHT ) returns 12
		/// and    ( x > 12, ">", LEFT  ) returns x
		/// </summary>
		#endregion
		public static string GetValuesOn(StringUtilities.SideOfText enumSideOfText, string szOriginalString, string szOperator) {
			// Blank input shows a message box rather than throwing, so this must not be called
			// where no UI is available.
			if (szOriginalString.Trim() == "" || szOperator.Trim() == "") {
				MessageBox.Show("error - in parameters for originalstring(" + szOriginalString + ") and delimiterstring(" + szOperator + ")");
				return "";
			}

			// The search ignores case and uses the first occurrence, so for "a OR b OR c" the left
			// side is "a" and the right side "b OR c".
			int iOperatorCharacterPosition = szOriginalString.ToUpper().IndexOf(szOperator.ToUpper());

			//throw exception if no returned element positions can be found
			if (iOperatorCharacterPosition == -1) {
				throw(new System.Exception("error - operator not found") );
			}
			//there must be no second element following, so only sending LEFT back
			if (enumSideOfText == SideOfText.LEFT) {
				return szOriginalString.Substring(0, iOperatorCharacterPosition);
			}
				//there must be no first element following, so only sending RIGHT back
			else if (enumSideOfText == SideOfText.RIGHT) {
				return szOriginalString.Substring(iOperatorCharacterPosition + szOperator.Length);
			}
			else throw(new System.Exception("error - left or right text not specified in relation to the operator"));
		}

        #region RecursivelyEvaluateFormula

        /// <summary>
        /// evaluates a formula of OR / AND / NOT terms against the full comparison string,
        /// for example : "(('Payment Taken') OR ('Account Removed'))"
        /// recursing through the OR and AND operators, a single opening parenthesis at the
        /// start being stripped along with the last character.
        /// </summary>
        /// <param name="szCurrentColumnFormula"></param>
        /// <param name="szCurrentFullComparisonString"></param>
        /// <returns></returns>
        #endregion
        public static bool RecursivelyEvaluateFormula(string szCurrentColumnFormula, string szCurrentFullComparisonString) {
			//strip out any parentheses we see
			int ParenthesesCharacterPosition = szCurrentColumnFormula.ToUpper().IndexOf("(");
			// Only a formula starting with "(" is unwrapped, by dropping that first "(" and the
			// final character; "(('x') OR ('y'))" becomes "('x') OR ('y')".
			if (ParenthesesCharacterPosition == 0) {
				//so far, we only accept the whole string starting with an open parenthesis ?
				//should really strip out just the start and end opening and closing parentheses ?
				string szParenthesesString = StringUtilities.GetValuesOn(StringUtilities.SideOfText.LEFT, szCurrentColumnFormula, "(");	

				string spNewColumnFormula = "";
				if (szParenthesesString == "") {
					//we know from the general if structure that we have a parenthesis at position zero - so we can safely strip out the first parentheses here
					//be aware that if we have inserted our own parentheses, then this algo will not find the one you've inserted suitable
					spNewColumnFormula = StringUtilities.GetValuesOn(StringUtilities.SideOfText.RIGHT, szCurrentColumnFormula, "(");
					spNewColumnFormula = spNewColumnFormula.Remove(spNewColumnFormula.Length - 1, 1);
					szCurrentColumnFormula = spNewColumnFormula;
				}
			}

			//is there an "or" statemnet in this formula?
			if (szCurrentColumnFormula.ToUpper().IndexOf(StringUtilities.mszOROperator) != -1) {
				//check I like - time to start recursively bouncing through
				if (RecursivelyEvaluateFormula(GetValuesOn( SideOfText.LEFT, szCurrentColumnFormula, StringUtilities.mszOROperator), szCurrentFullComparisonString) ||
					RecursivelyEvaluateFormula(GetValuesOn( SideOfText.RIGHT, szCurrentColumnFormula, StringUtilities.mszOROperator), szCurrentFullComparisonString)) {
					return true;}
			}
			else if (szCurrentColumnFormula.ToUpper().IndexOf(StringUtilities.mszANDOperator) != -1) {
				//check I like - time to start recursively bouncing through
				if (RecursivelyEvaluateFormula(GetValuesOn( SideOfText.LEFT, szCurrentColumnFormula, StringUtilities.mszANDOperator), szCurrentFullComparisonString) &&
					RecursivelyEvaluateFormula(GetValuesOn( SideOfText.RIGHT, szCurrentColumnFormula, StringUtilities.mszANDOperator), szCurrentFullComparisonString)) {
					return true;}
			}
			else {
				// A leaf is true when its text, trimmed and ignoring case, appears anywhere in the
				// comparison string; quotes and parentheses left in the leaf are part of the text
				// searched for.
				if (IsThisFormulaValid(szCurrentColumnFormula, szCurrentFullComparisonString)) {
					return true;
				}
				else return false;
			}

			return false;
		}

		private static bool IsThisFormulaValid(string szCurrentColumnFormula, string szCurrentFullComparisonString) {
			//here we're down to the smallest bones, we can now
			//evaluate for nots and everything, so we just need
			//to do a simple check !

			string szNotOperator = "NOT ";
			string szOperator = ""; 
			string szRawFormulaValue = "";
			//is there a not formula within the current string?
			if (szCurrentColumnFormula.ToUpper().IndexOf(szNotOperator) != -1) {
				szOperator = szNotOperator;
				szRawFormulaValue = GetValuesOn( SideOfText.RIGHT, szCurrentColumnFormula,szOperator);
			} else {
				szRawFormulaValue = szCurrentColumnFormula;
			}

			//if the current full comparison string contains this check string, hoorah, otherwise nay!
			int iFoundPosition = szCurrentFullComparisonString.Trim().ToUpper().IndexOf(szRawFormulaValue.Trim().ToUpper());

			//if the not operator is in place, then if we do not find the string in the original we're good, if we do then we've not done good
			if (szOperator == szNotOperator) {
				if (iFoundPosition == -1) {return true;}
				else {return false;}
			}
			//if it's the NO not operator then if we find it we return true, if we dont we don't
			else if (szOperator == "") {
				if (iFoundPosition != -1) { return true;}
				else {return false;}
			}
			//some other operator ?! - can't evaluate it here, sorry.
			else return false;

		}

		#region SaveStringToFile
		/// <summary>
		/// Take a string, and a path to a file (doesn't need to exist yet)
		/// the flag asks whether you'd like the file to be opened on a smart 'add'
		/// basis! IE: does the file already exist ? .net has different commands for
		/// creating and adding to an existing file for some reason. hence we always want
		/// to act on not add mode, then trick it into adding !
		/// </summary>
		#endregion
		public static void SaveStringToFile(string psString, string szFileName) {
			SaveStringToFile(psString, szFileName, false);
		}

        
		/// <summary>
		/// Append adds to an existing file or creates it; otherwise the file is replaced. A line
		/// break is always written after the string.
		/// </summary>
		public static void SaveStringToFile(string psString, string szFileName, bool pbAddTo) {
			FileStream FileDescriptor;
			if (pbAddTo) FileDescriptor = new FileStream(szFileName, System.IO.FileMode.Append, System.IO.FileAccess.Write, System.IO.FileShare.Write, 8192);
			else FileDescriptor = new FileStream (szFileName, System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.Write, 8192);

			StreamWriter fileIn = new StreamWriter(FileDescriptor);
			fileIn.WriteLine(psString);
			fileIn.Flush();
			fileIn.Close();
			fileIn = null;
			FileDescriptor.Close();
			FileDescriptor = null;
		}

		/// <summary>
		/// Reads the file without the skipped block and rewrites it in place; the text's last line
		/// break is left to SaveStringToFile, which adds one.
		/// </summary>
		public static void RemoveChunkFromFile(string psPathAndFileName, string psSearchFor, string psStopAfter) {
			string szFileText = GetAFileNameReturnTheContentsAsText(psPathAndFileName,  psSearchFor,  psStopAfter);
			if (szFileText.EndsWith("\r\n")) szFileText = szFileText.Substring(0, szFileText.Length - 2);
			SaveStringToFile(szFileText, psPathAndFileName);
		}

		public static string SaveListBoxToFile(ref System.Windows.Forms.ListBox lbSentInListBox, string szFileName) {
			int ia = lbSentInListBox.Items.Count;

			// Open/Create the file and write the values out.
			FileStream FileDescriptor = new FileStream
				(szFileName, System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.Write, 8192);

			StreamWriter fileIn = new StreamWriter(FileDescriptor);
			int i;
			// Blank items are skipped, yet i still ends at the full count, so the message always
			// reports ia of ia.
			for (i = 0; i < ia ; i++) {
				if (lbSentInListBox.Items[i].ToString().Trim().Length != 0) fileIn.WriteLine(lbSentInListBox.Items[i].ToString());
			}
			fileIn.Flush();
			fileIn.Close();
			return "Done updated : " + i + " of " + ia;
		}

		//this algorithm will clear out a value using the IndexOf (Case INSENSITIVE) algorithm
		//editing your listbox features via InsertAt, FindString(InsertAt) and RemoveAt(FindValue)
		public static string ClearFromListBox(ref System.Windows.Forms.ListBox lbSentInListBox, string szToClear) {
			ArrayList arrlModsArrayList = new ArrayList();

			int iTotal = lbSentInListBox.Items.Count;
			int i = 0;
			// Items are collected first and removed afterwards, because removing while enumerating
			// the Items collection throws.
			foreach (string sCurrentItem in lbSentInListBox.Items) {
				if (sCurrentItem.Trim().ToUpper().IndexOf(szToClear.ToUpper()) != -1) {
                    i++;
					arrlModsArrayList.Add(sCurrentItem);
				}
			}
			foreach (string sCurrentItem in arrlModsArrayList) {
				// FindString matches by prefix ignoring case, so it can remove an earlier item
				// that starts with the same text rather than the one collected.
				lbSentInListBox.Items.RemoveAt(lbSentInListBox.FindString(sCurrentItem));
			}
			return i.ToString() + " of " + iTotal.ToString();
		}


		#region GetAFileNameReturnTheContentsAsText
		/// <summary>
		/// returns the whole of a file as a string, each line ending in CrLf, leaving out
		/// the lines from one starting with psSearchFor up to one starting with psStopAfter.
		/// </summary>
		#endregion
		public static string GetAFileNameReturnTheContentsAsText(string pszFileName, string psSearchFor, string psStopAfter) {
			try {
				TextReader TExtFile = new StreamReader(System.IO.File.OpenRead (pszFileName));
				string sCurrentLine = "";
				string sFileContent = "";
				bool bSkip = false;
				while ((sCurrentLine = TExtFile.ReadLine() ) != null) {
					//we're pracitcally ignoring the call here !!!
					if (psSearchFor == "") {
						sFileContent = sFileContent + sCurrentLine + "\r\n";
					}
					else {
						// Once a line starts with psSearchFor, that line and every following one
						// are left out until a line starting with psStopAfter, which is itself
						// left out. With no stop line the rest of the file is dropped.
						if ((psSearchFor.Length <= sCurrentLine.Length && sCurrentLine.ToUpper().Substring(0, psSearchFor.Length) == psSearchFor.ToUpper()) || bSkip) {
							bSkip = true;
						}
						else {
							sFileContent = sFileContent + sCurrentLine + "\r\n";
						}
						//check the stop after
						if (bSkip && (psStopAfter.Length <= sCurrentLine.Length && sCurrentLine.ToUpper().Substring(0, psStopAfter.Length) == psStopAfter.ToUpper())) {
							bSkip = false;
						}
					}
				}
				TExtFile.Close();
				TExtFile = null;
				return sFileContent;
			}
			catch (System.Exception err) {
				throw err;
			}
		}

		public static string GetAFileNameReturnTheContentsAsText(string pszFileName) {
			return GetAFileNameReturnTheContentsAsText(pszFileName, "", "");
		}

        #region GetAFileNameAndStringReturnTrueIfFound
		/// <summary>
		/// file name at starter, method searches within for the passed in string
		/// value
		/// </summary>
		#endregion
		public static bool GetAFileNameAndStringReturnTrueIfFound(string psFileName, string psSearchString) {
			bool bFound = false;
			try {
				// Opened with FileShare.ReadWrite so a file still being written by another process
				// can be read.
				FileStream fs=new FileStream(psFileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
				TextReader TExtFile = new StreamReader(fs);
				string sCurrentLine = "";
				while ((sCurrentLine = TExtFile.ReadLine() ) != null && !bFound) {
					// The match is case sensitive, unlike the other searches here.
					if (sCurrentLine.IndexOf(psSearchString) > -1) bFound = true;
				}
				TExtFile.Close();
				TExtFile = null;
				return bFound;
			}
			catch (System.Exception err) {
				throw err;
			}
		}

		/// <summary>
		///	Extracts email only no delimiters (used with textbox within a repeater only)
		/// </summary>
		/// <param name="pszPassedString" type="string">
		///     <para>
		///         Text to split
		///     </para>
		/// </param>
		/// <returns>
		///     returns a string
		/// </returns>
		public static string ExtractTheEmailAddressFromThisString(string pszPassedString) {
			string DELIMITER = ",";
			return ExtractTheEmailAddressFromThisString(pszPassedString, DELIMITER);
		}

		/// <summary>
		///	Extracts email only with delimiters (used with textbox within a repeater only)
		/// </summary>
		/// <param name="pszPassedString" type="string">
		///     <para>
		///         Text to split
		///     </para>
		/// </param>
		/// <param name="DELIMITER" type="string">
		///     <para>
		///         delimiter used to split text
		///     </para>
		/// </param>
		/// <returns>
		///     returns a string
		/// </returns>
		public static string ExtractTheEmailAddressFromThisString(string pszPassedString, string DELIMITER) {
			int iEMAIL_POSITION = 1;
			return ExtractTheEmailAddressFromThisString(pszPassedString, DELIMITER, iEMAIL_POSITION);
		}

		public static string RemoveCommonIllegalEmailCharacters(string pszPassedInString) {
			string szPassedString = pszPassedInString;

			//keep it simple, strip out these extras and this method will become more powerful with time
			if (szPassedString.IndexOf("@") == -1) {
				// A string with no "@" gives a single space, not an empty string.
				return " ";
			}
			else {
				//if an email is 7 characters or fewer it means some invalid string
				if (szPassedString.Length <= 7)  szPassedString = " ";
				//here's the bits we're going to allow for now
				szPassedString = szPassedString.Replace("<", " ");
				szPassedString = szPassedString.Replace(">", " ");
				szPassedString = szPassedString.Replace("[", " ");
				szPassedString = szPassedString.Replace("]", " ");
				szPassedString = szPassedString.Replace("'", " ");
				szPassedString = szPassedString.Replace("\"", " ");
				szPassedString = szPassedString.Replace(":", " ");
				szPassedString = szPassedString.Replace("?", " ");
				szPassedString = szPassedString.Replace(",", " ");
				szPassedString = szPassedString.Replace("(", " ");
				szPassedString = szPassedString.Replace(")", " ");
				szPassedString = szPassedString.Replace(";", " ");
				szPassedString = szPassedString.Replace("\n", " ");
				szPassedString = szPassedString.Replace("\r", " ");
				szPassedString = szPassedString.Replace("\t", " ");
				szPassedString = szPassedString.Replace("title=3D", " ");
				szPassedString = szPassedString.Replace("=20", " ");
				szPassedString = szPassedString.Replace("=", " ");
				szPassedString = szPassedString.Replace("/", " ");


				// Anything of 50 characters or more after cleaning gives an empty string.
				if (szPassedString.Length < 50) {
					return szPassedString;
				}
				else {
					return "";
				}
			}
		}

		/// <summary>
		/// sorts the listbox and removes any item equal (case insensitive, trimmed) to the one following it
		/// </summary>
		public static void RemoveDuplicatesFromListBox(System.Windows.Forms.ListBox olbListBox) {
			// Sorting puts equal items next to each other, so only neighbours need comparing;
			// after each removal the scan restarts from the top.
			olbListBox.Sorted = true;
			bool bRemoved = false;
			int iCounter = 0;
			string sCurrentItem = "";
			if (olbListBox.Items.Count == 0) return;
			while (olbListBox.Items.Count != iCounter + 1) {
				sCurrentItem = olbListBox.Items[iCounter].ToString();
				if (olbListBox.Items.Count != iCounter + 1 && sCurrentItem.ToUpper().Trim() == olbListBox.Items[iCounter + 1].ToString().ToUpper().Trim()) {
					olbListBox.Items.RemoveAt(iCounter);
					bRemoved = true;
				}
				if (bRemoved) {
					iCounter = 0;
					bRemoved = false;
				}
				else iCounter++;
			}
		}

		/// <summary>
		///	Extracts email only with delimiters (used with textbox within a repeater only)
		/// </summary>
		/// <param name="pszPassedString" type="string">
		///     <para>
		///         Text to split
		///     </para>
		/// </param>
		/// <param name="DELIMITER" type="string">
		///     <para>
		///         delimiter used to split text
		///     </para>
		/// </param>
		/// <param name="EMAIL_POSITION" type="int">
		///     <para>
		///         What place in the delimiter is the email ?
		///     </para>
		/// </param>
		/// <returns>
		///     returns the email address
		/// </returns>
		public static string ExtractTheEmailAddressFromThisString(string pszPassedString, string DELIMITER, int EMAIL_POSITION) {
			int iPlace = 0;
			int iEmailEnds;
			int iEmailAts;
			string szPassedString = pszPassedString;
			// For a position other than 1 the address is taken between the (n-1)th and nth
			// delimiters, with no check for "@".
			if (EMAIL_POSITION != 1) {
				//simple search by position for email
				for (int i = 0; i < EMAIL_POSITION; i++) {
					iPlace = szPassedString.IndexOf(DELIMITER, iPlace + 1);
				}
			} else {
				//find the "AT" and go backwards, this should work fine when there's
				//say pontificate incorrect email addresses in the server - so 1@2@3@b@a.com
				//will still reduce to this most valid email - b@a.com
				// The "@" is found in the cleaned text, which can be shorter or hold none.
				szPassedString = RemoveCommonIllegalEmailCharacters(szPassedString);
				iEmailAts = szPassedString.IndexOf("@", iPlace);
				iPlace = iEmailAts < 0 ? -1 : szPassedString.LastIndexOf(DELIMITER, iEmailAts);
			}
			iEmailEnds = szPassedString.IndexOf(DELIMITER, iPlace + 1);
			if (iEmailEnds < 1) {
				iEmailEnds = szPassedString.Length;
			}

			if (iPlace != iEmailEnds) {
				if (szPassedString.IndexOf(".", 0) != -1) {
					return szPassedString.Substring(iPlace + 1, iEmailEnds - iPlace - 1).Trim();
				}
				else {
					return "";
				}
			} else {
				return "";
			}
		}

		/// <summary>
		/// Runs an insert into sql statement, based on the passed in hashtable of the insert
		/// values that you would like stuck in there...and output a usable linear sql insert
		/// statement string for us to pass to sqlparser.
		/// </summary>
		/// <param name="szTableName"></param>
		/// <param name="nhtUsersSqlInputValues"></param>
		/// <returns></returns>
		public static string BuildInsertStatement(string szTableName, System.Collections.Hashtable nhtUsersSqlInputValues) {
			// Columns and values come from the same key order, so they line up: keys Name and Age
			// give "INSERT INTO T (Name,Age) VALUES (@Name,@Age)".
			string sInsertStatement = "INSERT INTO " + szTableName + " ";
			
			sInsertStatement += "(";
			sInsertStatement += HashtableInDelimiteredStringOut(nhtUsersSqlInputValues, ",");
			sInsertStatement += ") VALUES (";
			sInsertStatement += HashtableInDelimiteredStringOut(nhtUsersSqlInputValues, "@", ",");
			sInsertStatement += ")";
			return sInsertStatement;
		}

		/// <summary>
		/// no of times a string occurs in a delimiter.
		/// </summary>
		/// <param name="spTextToFind"></param>
		/// <param name="spTextToSearch"></param>
		/// <returns></returns>
		public static int GetOccuranceOf(string spTextToFind, string spTextToSearch) {
			spTextToFind = spTextToFind.ToUpper();
			spTextToSearch = spTextToSearch.ToUpper();
			int iOccuranceCounter = 0;
			int iPreviousPosition = -1;
			do {
				// Each search starts one past the last hit, so overlapping matches count: "AA" in
				// "AAA" gives 2. An empty search text makes the loop never end.
				iPreviousPosition = spTextToSearch.IndexOf(spTextToFind, iPreviousPosition + 1);
				if (iPreviousPosition != -1) iOccuranceCounter++;
			} while (iPreviousPosition != -1);
			return iOccuranceCounter;
		}

		#region ReadAWordFileAndReturnInAString

		/// <summary>
		/// returns the text of a Word document (.docx), one line for each paragraph; a missing
		/// file throws.
		/// </summary>
		/// <returns></returns>
		#endregion
        public static string ReadAWordFileAndReturnInAString(string spFileName) {
			string syRetVal = "";
			using (DocumentFormat.OpenXml.Packaging.WordprocessingDocument wdDocument = DocumentFormat.OpenXml.Packaging.WordprocessingDocument.Open(spFileName, false)) {
				List<string> lParagraphs = new List<string>();
				foreach (DocumentFormat.OpenXml.Wordprocessing.Paragraph pParagraph in wdDocument.MainDocumentPart.Document.Body.Descendants<DocumentFormat.OpenXml.Wordprocessing.Paragraph>()) {
					lParagraphs.Add(pParagraph.InnerText);
				}
				syRetVal = string.Join("\r\n", lParagraphs);
			}
			return syRetVal;
		}

		public static string[] RemoveAnElementFromAnArray(string[] pszaColumnsArray, int pElementNumberToRemove) {
			int iCounter = 0;
			int iMyArrayCounter = 0;
			// An index outside the array gives a result one short with the last slot left null; an
			// empty input throws.
			string[] szaTempArray = new string[pszaColumnsArray.Length - 1];
			foreach (string sColumnValue in pszaColumnsArray) {
				if (iCounter != pElementNumberToRemove) {
					szaTempArray[iMyArrayCounter] = sColumnValue;
					iMyArrayCounter++;
				}
				iCounter++;
			}
			return szaTempArray;
		}
        
		public static DropDownList LoadUpDropDownListBoxFromStringArray(string[] nszHowRecentValues, ref DropDownList nddlHowRecent, int nnStarterValue) {
			int iOnScreenCounter = nnStarterValue;
			foreach (string sCurrentRow in nszHowRecentValues) {
				nddlHowRecent.Items.Add(new ListItem(sCurrentRow, iOnScreenCounter.ToString()));
				iOnScreenCounter++;
			}
			return nddlHowRecent;
		}

		public static DropDownList LoadUpDropDownListBoxFromHashTable(System.Collections.Hashtable nhtHowRecentValues, ref DropDownList nddlHowRecent) {
			foreach (Object sHashTableKey in nhtHowRecentValues.Keys) {
				nddlHowRecent.Items.Add(
					new ListItem(
					sHashTableKey.ToString() , 
					nhtHowRecentValues[sHashTableKey.ToString()].ToString()
					));
			}
			return nddlHowRecent;
		}

		public static void ClearAllTextControlsInPage(System.Web.UI.Page nPassedPage) {
			{
				// Only the direct children of the second top-level control are cleared, so text
				// boxes nested deeper stay as they are.
				foreach (System.Web.UI.Control childControl in nPassedPage.Controls[ 1 ].Controls) {
					if (childControl.GetType().ToString() == "System.Web.UI.WebControls.TextBox") {
						((System.Web.UI.WebControls.TextBox)childControl).Text = "";
					}
				}
			}
		}


		public static string[] ConvertHashtableKeysToStringArray( System.Collections.Hashtable phtHashtable ) {

			int iCounter = 0;
			string[] sArray = new string[ phtHashtable.Count ];
			// Every key must be a string, or the cast throws.
			foreach ( String sKeys in phtHashtable.Keys ) {
				sArray[ iCounter ] = sKeys;
				iCounter++;
			}
			return sArray;
		}

		/// <summary>
		///	we're not going to call anything from this method directly !
		/// we're going to pass it into HashtableInDelimiteredStringOut
		/// </summary>
		/// <param name="ht" type="HashTable">
		///     <para>
		///         ht to iterate through.
		///     </para>
		/// </param>
		/// <param name="nszStartDelimiter" type="string">
		///     <para>
		///         openingbracket, parentheses etc
		///     </para>
		/// </param>
		/// <param name="nszEndDelimiter" type="string">
		///     <para>
		///         closingbracket, parentheses etc
		///     </para>
		/// </param>
		/// <returns>
		///     returns a string
		/// </returns>
		public static string HashtableInDelimiteredStringOut(System.Collections.Hashtable ht, string nszStartDelimiter, string nszEndDelimiter ) {
			return
			StringArrayInDelimiteredStringOut(
				ConvertHashtableKeysToStringArray( ht ),
				nszStartDelimiter, nszEndDelimiter);
		}

		//again, if no delimiter is required,
		//easy to use alternative.
		public static string HashtableInDelimiteredStringOut(System.Collections.Hashtable ht, string nszEndDelimiter ) {
			return
			StringArrayInDelimiteredStringOut(
				ConvertHashtableKeysToStringArray( ht ),
				"" , nszEndDelimiter);
		}
		/// <summary>
		/// note ths method only invokes the two way out method setup...
		/// ..stop cutting all nice layering...
		/// </summary>
		/// <param name="nszaColumnsArray"></param>
		/// <param name="nszStartDelimiter"></param>
		/// <param name="nszEndDelimiter"></param>
		/// <returns></returns>
		public static string
		StringArrayInDelimiteredStringOut(string[] nszaColumnsArray, 
										  string nszStartDelimiter, 
										  string nszEndDelimiter) {
			return StringArrayInDelimiteredStringOut(nszaColumnsArray, nszStartDelimiter, 
				nszEndDelimiter, "", "", "");
		}

		//again - if extension 1 or 2 is not required then, there's an request overload which simplies your life !
		public static string StringArrayInDelimiteredStringOut(string[] nszaColumnsArray, string nszEndDelimiter) {
			return StringArrayInDelimiteredStringOut(nszaColumnsArray, "", nszEndDelimiter);
		}

		/// <summary>
		/// Takes a string array, and adds a value, prefix and postfix to it if required
		/// </summary>
		/// <param name="szaColumnsArray">string[] of the columns we're sending out as a delimitered string</param>
		/// <param name="szSearchForPrefix">if we want to search for a prefix in the columns(field) names</param>
		/// <param name="szPrefix">anything we want to prefix to the searchedfor columns</param>
		/// <param name="szPostfix">anything we want to postfix to the value from the searchedfor column</param>
		/// <returns>static string output as a delimited string</returns>
		public static string
		StringArrayInDelimiteredStringOut(string[] szaColumnsArray, 
										  string nszStartDelimiter, 
										  string nszEndDelimiter, 
										  string szSearchForPrefix,
										  string szPrefix,
										  string szPostfix) {
			string szRetVal = "";
			int iCounter = 1;
			int iColumnCount = szaColumnsArray.Length;
			string szValuePrefix = "";
			string szValuePostfix = "";
			string szValueToWorkOn = ""; // this is going to be a wiggle-room, because the extension string can be there in a single column and not another !
			string szActualStartDelimiter = "";
			foreach (string sCurrentRow in szaColumnsArray) {
				szValuePrefix = ""; szValuePostfix = ""; szValueToWorkOn = sCurrentRow;
				szActualStartDelimiter = nszStartDelimiter;
				// A column starting with szSearchForPrefix, ignoring case, has that prefix swapped
				// for "@" and gets szPrefix and szPostfix around it, with no start delimiter;
				// prefix "p_" turns "p_Id" into szPrefix + "@Id" + szPostfix.
				if (szSearchForPrefix != "" && szValueToWorkOn.ToLower().IndexOf(szSearchForPrefix.ToLower(), 0) == 0) {
					szValuePrefix = szPrefix;
					szValuePostfix = szPostfix;
					szActualStartDelimiter = "";
					szValueToWorkOn = "@" + szValueToWorkOn.Substring(szSearchForPrefix.Length);
				}

				// The end delimiter goes after every item but the last, so ["a","b"] with ","
				// gives "a,b".
				if (iCounter != iColumnCount) {
					szRetVal += szActualStartDelimiter + szValuePrefix + szValueToWorkOn + szValuePostfix + nszEndDelimiter;
				}
				else {
					szRetVal += szActualStartDelimiter + szValuePrefix + szValueToWorkOn + szValuePostfix;
				}
				iCounter++;
			}
			return szRetVal;
		}

		public static string InsertSetStatementFromStringArray( string[] nszaColumnsArray ) {
			int iCounter   = 1;
			int iColumnCount =  nszaColumnsArray.Length;
			string szRetVal = "";
			foreach (string sCurrentRow in nszaColumnsArray){
				szRetVal += sCurrentRow + " = @" + sCurrentRow;
				// Gives "a = @a,b = @b" for ["a","b"]; an empty array gives an empty string.
				if (iCounter < iColumnCount) {
					szRetVal += ",";
					iCounter++;
				}
			}
			return szRetVal;
		}

		public static string doGetInnerTextFromXMLStringUsingTagName(string psPassedInString, string sTagName) {
			XmlDocument doc = new XmlDocument();
			doc.XmlResolver = null;
			doc.LoadXml(psPassedInString);
			XmlNodeList nElements = doc.GetElementsByTagName(sTagName);
			// Only the first matching element is read; with none the cast gives null and InnerText
			// throws.
			XmlElement element = (XmlElement)nElements[0]; //to return the zeroth one of our list !
			return element.InnerText;
		}

		public static string doDecodePaymentType(string psPaymentType){
			// The codes match exactly and with case; anything else, null included, gives an empty
			// string.
			if (PaymentType.Cash.Equals(psPaymentType)) {
				return "Cash";
			}else if (PaymentType.Cheque.Equals(psPaymentType)) {
				return "Cheque";
			}else if (PaymentType.CreditCard.Equals(psPaymentType)) {
				return "Card";
			}else if (PaymentType.Tab.Equals(psPaymentType)) {
				return "Tab";
			}else if (PaymentType.InShop.Equals(psPaymentType)) {
				return "In Shop";
			}else if (PaymentType.Voucher.Equals(psPaymentType)) {
				return "Voucher";
			}
			return "";
		}

    }
}
