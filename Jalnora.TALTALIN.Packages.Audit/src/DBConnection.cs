/*
 * Wraps one audit datastore connection around a platform object chosen in the constructor, which
 * compares the datastore's DBMS with each platform constant and falls back to the generic one.
 * Connect, ExecuteNonQuery and Disconnect hand work to that platform object and catch exceptions,
 * recording them in a nested ErrorListener for callers to read through ErrorCode and ErrorMessage.
 * Before a statement runs, its database, user, password and server placeholders are filled from
 * the connection info, and the statement is logged with the password masked. LogFileName must be
 * set before Connect, because Connect opens the log and Disconnect closes it.
 */
using System;
using System.Text.RegularExpressions;
using System.IO;
using System.Data.SqlClient;
using Jalnora.ReverseEngineering.Data;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Entities;
using Jalnora.Genexus.Common;
using Jalnora.Udm.Framework;
using LanviRa.Utils;


namespace Jalnora.TALTALIN.Packages.Audit
{
	public partial class DBConnection
	{
		/// <summary>
		/// Properties from database
		/// </summary>
		public ConnectionInfo connInfo { get; private set; }

		public string LibraryListPropertyValue { get; private set; }

		public string AdditionalConnectionStringAttributesPropertyValue { get; private set; }

		/// <summary>
		/// Error listener
		/// </summary>
		private ErrorListener m_errorListener;

		/// <summary>
		/// Creates the listener on first use, so ErrorCode, ErrorMessage and the error paths never
		/// meet a null listener.
		/// </summary>
		public ErrorListener GetErrorListener()
		{
			if (m_errorListener == null)
			{
				m_errorListener = new ErrorListener();
			}
			return m_errorListener;
		}

		// PRIVATE
		private AuditDBMS databaseConnection;
		public StreamWriter LogFile { get; private set; }

		/// <summary>
		/// While this is null, OpenLogFile does nothing and Log writes nothing.
		/// </summary>
		public string LogFileName;

		public DBConnection(Jalnora.Genexus.Common.Entities.GxDataStore auditDatastore)
		{
			connInfo = new ConnectionInfo();
			// Must run before the comparisons below, which read connInfo.ConnectionDBMS.
			SetConnectionInformation(auditDatastore);

			if (connInfo.ConnectionDBMS == Constants.PLATFORM_SQLSERVER.ConnectionDBMS)
			{
				databaseConnection = Constants.PLATFORM_SQLSERVER;
			}
			else if (connInfo.ConnectionDBMS == Constants.PLATFORM_MYSQL.ConnectionDBMS)
			{
				databaseConnection = Constants.PLATFORM_MYSQL;
			}
			else if (connInfo.ConnectionDBMS == Constants.PLATFORM_POSTGRESQL.ConnectionDBMS)
			{
				databaseConnection = Constants.PLATFORM_POSTGRESQL;
			}
			else if (connInfo.ConnectionDBMS == Constants.PLATFORM_DB2400.ConnectionDBMS)
			{
				databaseConnection = Constants.PLATFORM_DB2400;
			}
			else if (connInfo.ConnectionDBMS == Constants.PLATFORM_ORACLE.ConnectionDBMS)
			{
				databaseConnection = Constants.PLATFORM_ORACLE;
			}
			else
			{
				databaseConnection = Constants.PLATFORM_OTHERSQL;
			}
		}

		public int ErrorCode => GetErrorListener().errorCode;

		public string ErrorMessage
		{
			get => GetErrorListener().errorMessage;
			// Writes through to the listener, which is how ReplaceValue's message reaches callers;
			// the next Reset clears it.
			private set => GetErrorListener().errorMessage = value;
		}

		public string LastStatement { get; private set; }

		public bool Connect()
		{
			// Clears any earlier error so that a failure seen afterwards belongs to this attempt;
			// a failed connect is reported by the false return and the listener, not by an
			// exception.
			GetErrorListener().Reset();
			try
			{
				databaseConnection.Connect(this);
			}
			catch (Exception exception)
			{
				GetErrorListener().HandleError(exception);
			}
			// The log is opened even when connecting failed, so statements can still be logged.
			OpenLogFile();
			return databaseConnection.IsConnected;

		}

		public void OpenLogFile()
		{
			if (LogFileName != null)
			{
				// An existing file is overwritten on each call. A writer from an earlier call is
				// closed before being replaced.
				CloseLogFile();
				LogFile = new StreamWriter(LogFileName);
			}
		}

		public void CloseLogFile()
		{
			if (LogFile != null)
			{
				LogFile.Close();
			}
		}

		public bool IsConnected => databaseConnection.IsConnected;

		public void Log(string logString)
		{
			if (LogFile != null)
			{
				LogFile.Write(logString);
				// A newline is added only when the text lacks one, so each entry ends with exactly
				// one line break.
				if (!logString.EndsWith(Environment.NewLine))
				{
					LogFile.Write(Environment.NewLine);
				}
			}
		}

		 public bool ExecuteNonQuery(string queryString)
		{
			try
			{
				// When not connected, the error state is kept, so a failure from Connect is still
				// readable after this call.
				if (databaseConnection.IsConnected)
				{
					GetErrorListener().Reset();
				}
				string localString = queryString;

				// The && chain stops at the first placeholder whose value is missing, leaving
				// ErrorMessage naming it. With "<<username>>" in the text and User empty, ok is
				// false, and the statement is stored and logged but not executed.
				bool ok = ReplaceValue(ref localString, "<<dbname>>", Database) &&
				 ReplaceValue(ref localString, "<<username>>", User) &&
				 ReplaceValue(ref localString, "<<password>>", Password) &&
				 ReplaceValue(ref localString, "<<server>>", Server);

				LastStatement = localString;
				// LastStatement keeps the real password; only the logged copy has every occurrence
				// replaced with asterisks.
				Log(string.IsNullOrEmpty(Password) ? LastStatement : LastStatement.Replace(Password, "********"));
				// When not connected, the statement is only logged and the method still returns
				// ok.
				if (ok && databaseConnection.IsConnected)
				{
					databaseConnection.ExecuteNonQuery(LastStatement);
				}
				return ok;
			}
			catch (Exception Exception)
			{
				GetErrorListener()?.HandleError(Exception);
				return false;
			}
		}

		private bool ReplaceValue(ref string statement, string keyword, string value)
		{
			// Matching ignores case, so "<<DBName>>" is found too, and Regex.Replace below
			// replaces every occurrence.
			if (statement.IndexOf(keyword, System.StringComparison.CurrentCultureIgnoreCase) != -1)
			{
				if (string.IsNullOrWhiteSpace(value))
				{
					ErrorMessage = "Value of " + keyword + " was not specified. Please set it at the datastore properties.";
					return false;
				}
				// Doubling "$" keeps it literal in the replacement: a value "a$1b" is passed as
				// "a$$1b" and inserted as "a$1b" rather than read as a group reference.
				statement = System.Text.RegularExpressions.Regex.Replace(statement, keyword, value.Replace("$", "$$"), System.Text.RegularExpressions.RegexOptions.IgnoreCase);
			}
			return true;
		}

		public string Server
		{
			get => connInfo.Server;
			set => connInfo.Server = value;
		}

		public string Database
		{
			get => connInfo.Database;
			set => connInfo.Database = value;
		}

		public string User
		{
			get => connInfo.Username;
			set => connInfo.Username = value;
		}

		public string Password
		{
			get => connInfo.Password;
			set => connInfo.Password = value;
		}

		public bool Disconnect()
		{
			GetErrorListener()?.Reset();
			try
			{
				CloseLogFile();
				// Returns true even when there was no open connection to close.
				if (databaseConnection.IsConnected)
				{
					databaseConnection.Disconnect();
				}
				return true;
			}
			catch (Exception exception)
			{
				GetErrorListener().HandleError(exception);
				return false;
			}
		}
		#region ErrorListener class
		/// <summary>
		/// Holds the code and message of the most recent error; after Reset the code is 0, the
		/// message is empty and exception holds a shared placeholder.
		/// </summary>
		public class ErrorListener
		{
			public string errorMessage { get; internal set; }
			public int errorCode { get; internal set; }

			public Exception exception
			{
				get => m_exception;
				private set
				{
					if (value is SqlException)
					{
						SqlException sqlException = (SqlException)value;
						errorCode = sqlException.Errors[0].Number;
						errorMessage = string.Empty;
						foreach (SqlError sqlError in sqlException.Errors)
						{
							errorMessage += sqlError.Message;
							errorMessage += string.Format(" : code({0})", sqlError.Number);
							if (sqlError.LineNumber != 0)
							{
								errorMessage += string.Format(" at line {0}", sqlError.LineNumber);
							}
							errorMessage += Environment.NewLine;
						}
					}
					else
					{
						// Any other exception gets its own Message and the fixed code 999999.
						errorMessage = value.Message;
						errorCode = 999999;
					}

					m_exception = value;
				}
			}
			private Exception m_exception;

			/// <summary>
			/// Created once per listener so exception is not null after Reset.
			/// </summary>
			private Exception emptyException;
			public ErrorListener()
			{
				emptyException = new Exception();
				Reset();
			}

			public void Reset()
			{
				errorMessage = string.Empty;
				errorCode = 0;
				m_exception = emptyException;
			}

			public void HandleError(Exception exception)
			{
				this.exception = exception;
			}
		}
		#endregion

		#region Static Functions
		/// <summary>
		/// Matches driver class names exactly and with case; "CUSTOM", unknown names and null all
		/// give "Custom Driver", and both Microsoft class names share one description.
		/// </summary>
		public static string JdbcDriverToDriverDesc(string value)
		{
			switch (value)
			{
				case "com.mysql.jdbc.Driver":
					return "mySQL JDBC Driver (Type 4)";

				case "intersolv.jdbc.sequelink.SequeLinkDriver":
					return "Merant SequeLink (Type 3)";

				case "com.merant.datadirect.jdbc.db2.DB2Driver":
					return "Merant JDBC Connect (Type 4)";

				case "com.ibm.db2.jcc.DB2Driver":
					return "IBM DB2 Driver (Type 4)";

				case "COM.ibm.db2.jdbc.app.DB2Driver":
					return "IBM DB2 Driver (JCC)";

				case "org.postgresql.Driver":
					return "PostgreSQL JDBC Driver (Type 4)";

				case "com.inet.ora.OraDriver":
					return "I-Net Auguro (Type 4)";

				case "com.inet.tds.TdsDriver":
					return "I-Net Una/Sprinta (Type 4)";

				case "net.sourceforge.jtds.jdbc.Driver":
					return "jTDS Driver (Type 4)";

				case "com.ibm.as400.access.AS400JDBCDriver":
					return "iSeries Toolbox (Type 4)";

				case "com.microsoft.sqlserver.jdbc.SQLServerDriver":
					return "Microsoft JDBC Driver (Type 4)";

				case "com.microsoft.jdbc.sqlserver.SQLServerDriver":
					return "Microsoft JDBC Driver (Type 4)";

				case "oracle.jdbc.driver.OracleDriver":
					return "Oracle Thin (Type 4)";

				case "com.informix.jdbc.IfxDriver":
					return "Informix Thin (Type 4)";

				case "weblogic.jdbc.mssqlserver4.Driver":
					return "WebLogic jDriver (Type 4)";

				case "CUSTOM":
					return "Custom Driver";

				default:
					return "Custom Driver";
			}
		}

		/// <summary>
		/// Gives 0 for null, empty, non-numeric or out-of-range input, so a failed parse cannot be
		/// told apart from "0".
		/// </summary>
		public static int StrToInt(string value)
		{
			int temp;

			if (Int32.TryParse(value, out temp))
			{
				return temp;
			}
			else
			{
				return 0;
			}
		}
		#endregion
	}
}
