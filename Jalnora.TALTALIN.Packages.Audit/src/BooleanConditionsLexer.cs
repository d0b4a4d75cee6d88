namespace Jalnora.TALTALIN.Packages.Audit
{
	using System;
	using Antlr.Runtime;
	
	[System.CLSCompliant(false)]
	[System.CodeDom.Compiler.GeneratedCode("ANTLR", "3.5.0.2")]
	public class BooleanConditionsLexer : Lexer
	{
		public const int EOF = -1;
		public const int AND = 4;
		public const int ATTRIBUTE = 5;
		public const int A_ATT = 6;
		public const int A_NEW = 7;
		public const int A_OLD = 8;
		public const int BOOLEAN_CONSTANT = 9;
		public const int CLOSPAR = 10;
		public const int COND = 11;
		public const int C_ISTRUE = 12;
		public const int NEW = 13;
		public const int NOT = 14;
		public const int NUMERIC_CONSTANT = 15;
		public const int OLD = 16;
		public const int OPENPAR = 17;
		public const int OR = 18;
		public const int STRING_CONSTANT = 19;
		public const int V_BOOLEAN = 20;
		public const int V_NUM = 21;
		public const int V_STRING = 22;
		public const int WS = 23;
		public const int T__24 = 24;
		public const int T__25 = 25;
		public const int T__26 = 26;
		public const int T__27 = 27;
		public const int T__28 = 28;
		public const int T__29 = 29;
		public const int T__30 = 30;
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public BooleanConditionsLexer() {
			this.InitDFAs();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public BooleanConditionsLexer(ICharStream input)
			: this(input, new RecognizerSharedState())
		{
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public BooleanConditionsLexer(ICharStream input, RecognizerSharedState state)
			: base(input, state)
		{
		}

		public override string GrammarFileName
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] get { return "Conditions\\BooleanConditions.g3";} }

		// $ANTLR start "T__24"
		[GrammarRule("T__24")]
		private void mT__24()
		{
			try
			{
				int _type = T__24;
				int _channel = TokenChannels.Default;
				// Conditions\\BooleanConditions.g3:8:7: ( ';' )
				// Conditions\\BooleanConditions.g3:8:9: ';'
				{
				Match(';'); 

				}

				state.type = _type;
				state.channel = _channel;
			}
			finally
			{
			}
		}
		// $ANTLR end "T__24"

		// $ANTLR start "T__25"
		[GrammarRule("T__25")]
		private void mT__25()
		{
			try
			{
				int _type = T__25;
				int _channel = TokenChannels.Default;
				// Conditions\\BooleanConditions.g3:9:7: ( '<' )
				// Conditions\\BooleanConditions.g3:9:9: '<'
				{
				Match('<'); 

				}

				state.type = _type;
				state.channel = _channel;
			}
			finally
			{
			}
		}
		// $ANTLR end "T__25"

		// $ANTLR start "T__26"
		[GrammarRule("T__26")]
		private void mT__26()
		{
			try
			{
				int _type = T__26;
				int _channel = TokenChannels.Default;
				// Conditions\\BooleanConditions.g3:10:7: ( '<=' )
				// Conditions\\BooleanConditions.g3:10:9: '<='
				{
				Match("<="); 


				}

				state.type = _type;
				state.channel = _channel;
			}
			finally
			{
			}
		}
		// $ANTLR end "T__26"

		// $ANTLR start "T__27"
		[GrammarRule("T__27")]
		private void mT__27()
		{
			try
			{
				int _type = T__27;
				int _channel = TokenChannels.Default;
				// Conditions\\BooleanConditions.g3:11:7: ( '<>' )
				// Conditions\\BooleanConditions.g3:11:9: '<>'
				{
				Match("<>"); 


				}

				state.type = _type;
				state.channel = _channel;
			}
			finally
			{
			}
		}
		// $ANTLR end "T__27"

		// $ANTLR start "T__28"
		[GrammarRule("T__28")]
		private void mT__28()
		{
			try
			{
				int _type = T__28;
				int _channel = TokenChannels.Default;
				// Conditions\\BooleanConditions.g3:12:7: ( '=' )
				// Conditions\\BooleanConditions.g3:12:9: '='
				{
				Match('='); 

				}

				state.type = _type;
				state.channel = _channel;
			}
			finally
			{
			}
		}
		// $ANTLR end "T__28"

		// $ANTLR start "T__29"
		[GrammarRule("T__29")]
		private void mT__29()
		{
			try
			{
				int _type = T__29;
				int _channel = TokenChannels.Default;
				// Conditions\\BooleanConditions.g3:13:7: ( '>' )
				// Conditions\\BooleanConditions.g3:13:9: '>'
				{
				Match('>'); 

				}

				state.type = _type;
				state.channel = _channel;
			}
			finally
			{
			}
		}
		// $ANTLR end "T__29"

		// $ANTLR start "T__30"
		[GrammarRule("T__30")]
		private void mT__30()
		{
			try
			{
				int _type = T__30;
				int _channel = TokenChannels.Default;
				// Conditions\\BooleanConditions.g3:14:7: ( '>=' )
				// Conditions\\BooleanConditions.g3:14:9: '>='
				{
				Match(">="); 


				}

				state.type = _type;
				state.channel = _channel;
			}
			finally
			{
			}
		}
		// $ANTLR end "T__30"

		// $ANTLR start "AND"
		[GrammarRule("AND")]
		private void mAND()
		{
			try
			{
				int _type = AND;
				int _channel = TokenChannels.Default;
				// ( 'A' | 'a' ) ( 'N' | 'n' ) ( 'D' | 'd' )
				{
				if (LookAhead(input, 1) == 'A' || LookAhead(input, 1) == 'a') {
					ConsumeChar(input);
				} else {
					MismatchedSetException mse = new MismatchedSetException(null, input);
					RecoverFrom(this, mse);
					throw mse;
				}

				if (LookAhead(input, 1) == 'N' || LookAhead(input, 1) == 'n') {
					ConsumeChar(input);
				} else {
					MismatchedSetException mse = new MismatchedSetException(null, input);
					RecoverFrom(this, mse);
					throw mse;
				}

				if (LookAhead(input, 1) == 'D' || LookAhead(input, 1) == 'd') {
					ConsumeChar(input);
				} else {
					MismatchedSetException mse = new MismatchedSetException(null, input);
					RecoverFrom(this, mse);
					throw mse;
				}

				}

				state.type = _type;
				state.channel = _channel;
			}
			finally
			{
			}
		}
		// $ANTLR end "AND"

		// $ANTLR start "OR"
		[GrammarRule("OR")]
		private void mOR()
		{
			try
			{
				int _type = OR;
				int _channel = TokenChannels.Default;
				// ( 'O' | 'o' ) ( 'R' | 'r' )
				{
				if (LookAhead(input, 1) == 'O' || LookAhead(input, 1) == 'o') {
					ConsumeChar(input);
				} else {
					MismatchedSetException mse = new MismatchedSetException(null, input);
					RecoverFrom(this, mse);
					throw mse;
				}

				if (LookAhead(input, 1) == 'R' || LookAhead(input, 1) == 'r') {
					ConsumeChar(input);
				} else {
					MismatchedSetException mse = new MismatchedSetException(null, input);
					RecoverFrom(this, mse);
					throw mse;
				}

				}

				state.type = _type;
				state.channel = _channel;
			}
			finally
			{
			}
		}
		// $ANTLR end "OR"

		// $ANTLR start "NOT"
		[GrammarRule("NOT")]
		private void mNOT()
		{
			try
			{
				int _type = NOT;
				int _channel = TokenChannels.Default;
				// ( 'N' | 'n' ) ( 'O' | 'o' ) ( 'T' | 't' )
				{
				if (LookAhead(input, 1) == 'N' || LookAhead(input, 1) == 'n') {
					ConsumeChar(input);
				} else {
					MismatchedSetException mse = new MismatchedSetException(null, input);
					RecoverFrom(this, mse);
					throw mse;
				}

				if (LookAhead(input, 1) == 'O' || LookAhead(input, 1) == 'o') {
					ConsumeChar(input);
				} else {
					MismatchedSetException mse = new MismatchedSetException(null, input);
					RecoverFrom(this, mse);
					throw mse;
				}

				if (LookAhead(input, 1) == 'T' || LookAhead(input, 1) == 't') {
					ConsumeChar(input);
				} else {
					MismatchedSetException mse = new MismatchedSetException(null, input);
					RecoverFrom(this, mse);
					throw mse;
				}

				}

				state.type = _type;
				state.channel = _channel;
			}
			finally
			{
			}
		}
		// $ANTLR end "NOT"

		// $ANTLR start "OPENPAR"
		[GrammarRule("OPENPAR")]
		private void mOPENPAR()
		{
			try
			{
				int _type = OPENPAR;
				int _channel = TokenChannels.Default;
				// Conditions\\BooleanConditions.g3:342:8: ( '(' )
				// Conditions\\BooleanConditions.g3:342:10: '('
				{
				Match('('); 

				}

				state.type = _type;
				state.channel = _channel;
			}
			finally
			{
			}
		}
		// $ANTLR end "OPENPAR"

		// $ANTLR start "CLOSPAR"
		[GrammarRule("CLOSPAR")]
		private void mCLOSPAR()
		{
			try
			{
				int _type = CLOSPAR;
				int _channel = TokenChannels.Default;
				// Conditions\\BooleanConditions.g3:345:5: ( ')' )
				// Conditions\\BooleanConditions.g3:345:7: ')'
				{
				Match(')'); 

				}

				state.type = _type;
				state.channel = _channel;
			}
			finally
			{
			}
		}
		// $ANTLR end "CLOSPAR"

		// $ANTLR start "OLD"
		[GrammarRule("OLD")]
		private void mOLD()
		{
			try
			{
				int _type = OLD;
				int _channel = TokenChannels.Default;
				// ( 'O' | 'o' ) ( 'L' | 'l' ) ( 'D' | 'd' )
				{
				if (LookAhead(input, 1) == 'O' || LookAhead(input, 1) == 'o') {
					ConsumeChar(input);
				} else {
					MismatchedSetException mse = new MismatchedSetException(null, input);
					RecoverFrom(this, mse);
					throw mse;
				}

				if (LookAhead(input, 1) == 'L' || LookAhead(input, 1) == 'l') {
					ConsumeChar(input);
				} else {
					MismatchedSetException mse = new MismatchedSetException(null, input);
					RecoverFrom(this, mse);
					throw mse;
				}

				if (LookAhead(input, 1) == 'D' || LookAhead(input, 1) == 'd') {
					ConsumeChar(input);
				} else {
					MismatchedSetException mse = new MismatchedSetException(null, input);
					RecoverFrom(this, mse);
					throw mse;
				}

				}

				state.type = _type;
				state.channel = _channel;
			}
			finally
			{
			}
		}
		// $ANTLR end "OLD"

		// $ANTLR start "NEW"
		[GrammarRule("NEW")]
		private void mNEW()
		{
			try
			{
				int _type = NEW;
				int _channel = TokenChannels.Default;
				// ( 'N' | 'n' ) ( 'E' | 'e' ) ( 'W' | 'w' )
				{
				if (LookAhead(input, 1) == 'N' || LookAhead(input, 1) == 'n') {
					ConsumeChar(input);
				} else {
					MismatchedSetException mse = new MismatchedSetException(null, input);
					RecoverFrom(this, mse);
					throw mse;
				}

				if (LookAhead(input, 1) == 'E' || LookAhead(input, 1) == 'e') {
					ConsumeChar(input);
				} else {
					MismatchedSetException mse = new MismatchedSetException(null, input);
					RecoverFrom(this, mse);
					throw mse;
				}

				if (LookAhead(input, 1) == 'W' || LookAhead(input, 1) == 'w') {
					ConsumeChar(input);
				} else {
					MismatchedSetException mse = new MismatchedSetException(null, input);
					RecoverFrom(this, mse);
					throw mse;
				}

				}

				state.type = _type;
				state.channel = _channel;
			}
			finally
			{
			}
		}
		// $ANTLR end "NEW"

		// $ANTLR start "BOOLEAN_CONSTANT"
		[GrammarRule("BOOLEAN_CONSTANT")]
		private void mBOOLEAN_CONSTANT()
		{
			try
			{
				int _type = BOOLEAN_CONSTANT;
				int _channel = TokenChannels.Default;
				int alt11 = 2;
				try
				{
					int LA11_0 = LookAhead(input, 1);
					if (LA11_0 == 'T' || LA11_0 == 't')
					{
						alt11 = 1;
					}
					else if (LA11_0 == 'F' || LA11_0 == 'f')
					{
						alt11 = 2;
					}
					else
					{
						throw new NoViableAltException("", 1, 0, input, 1);
					}
				}
				finally
				{
				}
				switch (alt11) 
				{
				case 1:
					// true
					ConsumeChar(input);
					ConsumeChar(input);
					ConsumeChar(input);
					ConsumeChar(input);
					break;
				case 2:
					// false
					ConsumeChar(input);
					ConsumeChar(input);
					ConsumeChar(input);
					ConsumeChar(input);
					ConsumeChar(input);
					break;
				}
				state.type = _type;
				state.channel = _channel;
			}
			finally
			{
			}
		}
		// $ANTLR end "BOOLEAN_CONSTANT"

		// $ANTLR start "ATTRIBUTE"
		[GrammarRule("ATTRIBUTE")]
		private void mATTRIBUTE()
		{
			try
			{
				int _type = ATTRIBUTE;
				int _channel = TokenChannels.Default;
				// Conditions\\BooleanConditions.g3:360:4: ( ( 'a' .. 'z' | 'A' .. 'Z' ) ( 'a' .. 'z' | 'A' .. 'Z' | '0' .. '9' | '_' )+ )
				// Conditions\\BooleanConditions.g3:360:6: ( 'a' .. 'z' | 'A' .. 'Z' ) ( 'a' .. 'z' | 'A' .. 'Z' | '0' .. '9' | '_' )+
				{
				if (LookAhead(input, 1) >= 'A' && LookAhead(input, 1) <= 'Z' || LookAhead(input, 1) >= 'a' && LookAhead(input, 1) <= 'z') {
					ConsumeChar(input);
				} else {
					MismatchedSetException mse = new MismatchedSetException(null, input);
					RecoverFrom(this, mse);
					throw mse;
				}

				// Conditions\\BooleanConditions.g3:360:29: ( 'a' .. 'z' | 'A' .. 'Z' | '0' .. '9' | '_' )+
				int cnt12 = 0;
				try
				{
					while (true)
					{
						int alt12 = 2;
						try
						{
							int LA12_0 = LookAhead(input, 1);
							if ((LA12_0 >= '0' && LA12_0 <= '9' || LA12_0 >= 'A' && LA12_0 <= 'Z' || LA12_0 == '_' || LA12_0 >= 'a' && LA12_0 <= 'z'))
							{
								alt12 = 1;
							}

						}
						finally
						{
						}
						if (alt12 == 1)
						{
							ConsumeChar(input);
						}
						else
						{
							if (cnt12 >= 1)
								break;
							EarlyExitException eee = new EarlyExitException(2, input);
							throw eee;
						}
						cnt12++;
					}

				}
				finally
				{
				}

				}

				state.type = _type;
				state.channel = _channel;
			}
			finally
			{
			}
		}
		// $ANTLR end "ATTRIBUTE"

		// $ANTLR start "NUMERIC_CONSTANT"
		[GrammarRule("NUMERIC_CONSTANT")]
		private void mNUMERIC_CONSTANT()
		{
			try
			{
				int _type = NUMERIC_CONSTANT;
				int _channel = TokenChannels.Default;
				// Conditions\\BooleanConditions.g3:363:4: ( ( '0' .. '9' )+ )
				// Conditions\\BooleanConditions.g3:363:7: ( '0' .. '9' )+
				{
				// Conditions\\BooleanConditions.g3:363:7: ( '0' .. '9' )+
				int cnt13 = 0;
				try
				{
					while (true)
					{
						int alt13 = 2;
						try
						{
							int LA13_0 = LookAhead(input, 1);
							if ((LA13_0 >= '0' && LA13_0 <= '9'))
							{
								alt13 = 1;
							}

						}
						finally
						{
						}
						if (alt13 == 1)
						{
							// Conditions\\BooleanConditions.g3:363:8: '0' .. '9'
							MatchRange('0','9'); 
						}
						else
						{
							if (cnt13 >= 1)
								break;
							EarlyExitException eee = new EarlyExitException(3, input);
							throw eee;
						}
						cnt13++;
					}

				}
				finally
				{
				}

				}

				state.type = _type;
				state.channel = _channel;
			}
			finally
			{
			}
		}
		// $ANTLR end "NUMERIC_CONSTANT"

		// $ANTLR start "STRING_CONSTANT"
		[GrammarRule("STRING_CONSTANT")]
		private void mSTRING_CONSTANT()
		{
			try
			{
				int _type = STRING_CONSTANT;
				int _channel = TokenChannels.Default;
				// Conditions\\BooleanConditions.g3:366:4: ( '\"' (~ ( '\"' ) )+ '\"' )
				// Conditions\\BooleanConditions.g3:366:7: '\"' (~ ( '\"' ) )+ '\"'
				{
				Match('\"'); 
				// Conditions\\BooleanConditions.g3:366:11: (~ ( '\"' ) )+
				int cnt14 = 0;
				try
				{
					while (true)
					{
						int alt14 = 2;
						try
						{
							int LA14_0 = LookAhead(input, 1);
							if ((LA14_0 >= '\u0000' && LA14_0 <= '!' || LA14_0 >= '#' && LA14_0 <= '\uFFFF'))
							{
								alt14 = 1;
							}

						}
						finally
						{
						}
						if (alt14 == 1)
						{
							// Conditions\\BooleanConditions.g3:366:12: ~ ( '\"' )
							MatchAnyChar(this);
						}
						else
						{
							if (cnt14 >= 1)
								break;
							EarlyExitException eee = new EarlyExitException(4, input);
							throw eee;
						}
						cnt14++;
					}

				}
				finally
				{
				}

				Match('\"'); 

				}

				state.type = _type;
				state.channel = _channel;
			}
			finally
			{
			}
		}
		// $ANTLR end "STRING_CONSTANT"

		// $ANTLR start "WS"
		[GrammarRule("WS")]
		private void mWS()
		{
			try
			{
				int _type = WS;
				int _channel = TokenChannels.Default;
				// Conditions\\BooleanConditions.g3:370:4: ( ( '\\t' | ' ' | '\\r' | '\\n' )+ )
				// Conditions\\BooleanConditions.g3:370:6: ( '\\t' | ' ' | '\\r' | '\\n' )+
				{
				int cnt15 = 0;
				try
				{
					while (true)
					{
						int alt15 = 2;
						try
						{
							int LA15_0 = LookAhead(input, 1);
							if ((LA15_0 >= '\t' && LA15_0 <= '\n' || LA15_0 == '\r' || LA15_0 == ' '))
							{
								alt15 = 1;
							}

						}
						finally
						{
						}
						if (alt15 == 1)
						{
							ConsumeChar(input);
						}
						else
						{
							if (cnt15 >= 1)
								break;
							EarlyExitException eee = new EarlyExitException(5, input);
							throw eee;
						}
						cnt15++;
					}

				}
				finally
				{
				}

				SkipToken(this);
				}

				state.type = _type;
				state.channel = _channel;
			}
			finally
			{
			}
		}
		// $ANTLR end "WS"

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override void mTokens()
		{
			// Conditions\\BooleanConditions.g3:1:8: ( T__24 | T__25 | T__26 | T__27 | T__28 | T__29 | T__30 | AND | OR | NOT | OPENPAR | CLOSPAR | OLD | NEW | BOOLEAN_CONSTANT | ATTRIBUTE | NUMERIC_CONSTANT | STRING_CONSTANT | WS )
			int alt16 = 19;
			try
			{
				int LA16_0 = LookAhead(input, 1);
				switch (LA16_0)
				{
				case ';':
					alt16 = 1;
					break;
				case '<':
					{
					int LA16_2 = LookAhead(input, 2);
					if (LA16_2 == '=')
						alt16 = 3;
					else if (LA16_2 == '>')
						alt16 = 4;
					else
						alt16 = 2;
					}
					break;
				case '=':
					alt16 = 5;
					break;
				case '>':
					{
					int LA16_2 = LookAhead(input, 2);
					if (LA16_2 == '=')
						alt16 = 7;
					else
						alt16 = 6;
					}
					break;
				case 'A':
				case 'a':
					{
					int LA16_2 = LookAhead(input, 2);
					if (LA16_2 == 'N' || LA16_2 == 'n')
					{
						int LA16_3 = LookAhead(input, 3);
						if (LA16_3 == 'D' || LA16_3 == 'd')
						{
							int LA16_4 = LookAhead(input, 4);
							if ((LA16_4 >= '0' && LA16_4 <= '9') || (LA16_4 >= 'A' && LA16_4 <= 'Z') || LA16_4 == '_' || (LA16_4 >= 'a' && LA16_4 <= 'z'))
								alt16 = 16;
							else
								alt16 = 8;
						}
						else
						{
							alt16 = 16;
						}
					}
					else if ((LA16_2 >= '0' && LA16_2 <= '9') || (LA16_2 >= 'A' && LA16_2 <= 'Z') || LA16_2 == '_' || (LA16_2 >= 'a' && LA16_2 <= 'z'))
					{
						alt16 = 16;
					}
					else
					{
						throw new NoViableAltException("", 6, 5, input, 2);
					}
					}
					break;
				case 'O':
				case 'o':
					{
					int LA16_2 = LookAhead(input, 2);
					if (LA16_2 == 'L' || LA16_2 == 'l')
					{
						int LA16_3 = LookAhead(input, 3);
						if (LA16_3 == 'D' || LA16_3 == 'd')
						{
							int LA16_4 = LookAhead(input, 4);
							if ((LA16_4 >= '0' && LA16_4 <= '9') || (LA16_4 >= 'A' && LA16_4 <= 'Z') || LA16_4 == '_' || (LA16_4 >= 'a' && LA16_4 <= 'z'))
								alt16 = 16;
							else
								alt16 = 13;
						}
						else
						{
							alt16 = 16;
						}
					}
					else if (LA16_2 == 'R' || LA16_2 == 'r')
					{
						int LA16_3 = LookAhead(input, 3);
						if ((LA16_3 >= '0' && LA16_3 <= '9') || (LA16_3 >= 'A' && LA16_3 <= 'Z') || LA16_3 == '_' || (LA16_3 >= 'a' && LA16_3 <= 'z'))
							alt16 = 16;
						else
							alt16 = 9;
					}
					else if ((LA16_2 >= '0' && LA16_2 <= '9') || (LA16_2 >= 'A' && LA16_2 <= 'Z') || LA16_2 == '_' || (LA16_2 >= 'a' && LA16_2 <= 'z'))
					{
						alt16 = 16;
					}
					else
					{
						throw new NoViableAltException("", 6, 6, input, 2);
					}
					}
					break;
				case 'N':
				case 'n':
					{
					int LA16_2 = LookAhead(input, 2);
					if (LA16_2 == 'E' || LA16_2 == 'e')
					{
						int LA16_3 = LookAhead(input, 3);
						if (LA16_3 == 'W' || LA16_3 == 'w')
						{
							int LA16_4 = LookAhead(input, 4);
							if ((LA16_4 >= '0' && LA16_4 <= '9') || (LA16_4 >= 'A' && LA16_4 <= 'Z') || LA16_4 == '_' || (LA16_4 >= 'a' && LA16_4 <= 'z'))
								alt16 = 16;
							else
								alt16 = 14;
						}
						else
						{
							alt16 = 16;
						}
					}
					else if (LA16_2 == 'O' || LA16_2 == 'o')
					{
						int LA16_3 = LookAhead(input, 3);
						if (LA16_3 == 'T' || LA16_3 == 't')
						{
							int LA16_4 = LookAhead(input, 4);
							if ((LA16_4 >= '0' && LA16_4 <= '9') || (LA16_4 >= 'A' && LA16_4 <= 'Z') || LA16_4 == '_' || (LA16_4 >= 'a' && LA16_4 <= 'z'))
								alt16 = 16;
							else
								alt16 = 10;
						}
						else
						{
							alt16 = 16;
						}
					}
					else if ((LA16_2 >= '0' && LA16_2 <= '9') || (LA16_2 >= 'A' && LA16_2 <= 'Z') || LA16_2 == '_' || (LA16_2 >= 'a' && LA16_2 <= 'z'))
					{
						alt16 = 16;
					}
					else
					{
						throw new NoViableAltException("", 6, 7, input, 2);
					}
					}
					break;
				case 'T':
				case 't':
					{
					int LA16_2 = LookAhead(input, 2);
					if (LA16_2 == 'R' || LA16_2 == 'r')
					{
						int LA16_3 = LookAhead(input, 3);
						if (LA16_3 == 'U' || LA16_3 == 'u')
						{
							int LA16_4 = LookAhead(input, 4);
							if (LA16_4 == 'E' || LA16_4 == 'e')
							{
								int LA16_5 = LookAhead(input, 5);
								if ((LA16_5 >= '0' && LA16_5 <= '9') || (LA16_5 >= 'A' && LA16_5 <= 'Z') || LA16_5 == '_' || (LA16_5 >= 'a' && LA16_5 <= 'z'))
									alt16 = 16;
								else
									alt16 = 15;
							}
							else
							{
								alt16 = 16;
							}
						}
						else
						{
							alt16 = 16;
						}
					}
					else if ((LA16_2 >= '0' && LA16_2 <= '9') || (LA16_2 >= 'A' && LA16_2 <= 'Z') || LA16_2 == '_' || (LA16_2 >= 'a' && LA16_2 <= 'z'))
					{
						alt16 = 16;
					}
					else
					{
						throw new NoViableAltException("", 6, 10, input, 2);
					}
					}
					break;
				case 'F':
				case 'f':
					{
					int LA16_2 = LookAhead(input, 2);
					if (LA16_2 == 'A' || LA16_2 == 'a')
					{
						int LA16_3 = LookAhead(input, 3);
						if (LA16_3 == 'L' || LA16_3 == 'l')
						{
							int LA16_4 = LookAhead(input, 4);
							if (LA16_4 == 'S' || LA16_4 == 's')
							{
								int LA16_5 = LookAhead(input, 5);
								if (LA16_5 == 'E' || LA16_5 == 'e')
								{
									int LA16_6 = LookAhead(input, 6);
									if ((LA16_6 >= '0' && LA16_6 <= '9') || (LA16_6 >= 'A' && LA16_6 <= 'Z') || LA16_6 == '_' || (LA16_6 >= 'a' && LA16_6 <= 'z'))
										alt16 = 16;
									else
										alt16 = 15;
								}
								else
								{
									alt16 = 16;
								}
							}
							else
							{
								alt16 = 16;
							}
						}
						else
						{
							alt16 = 16;
						}
					}
					else if ((LA16_2 >= '0' && LA16_2 <= '9') || (LA16_2 >= 'A' && LA16_2 <= 'Z') || LA16_2 == '_' || (LA16_2 >= 'a' && LA16_2 <= 'z'))
					{
						alt16 = 16;
					}
					else
					{
						throw new NoViableAltException("", 6, 11, input, 2);
					}
					}
					break;
				case 'B':
				case 'C':
				case 'D':
				case 'E':
				case 'G':
				case 'H':
				case 'I':
				case 'J':
				case 'K':
				case 'L':
				case 'M':
				case 'P':
				case 'Q':
				case 'R':
				case 'S':
				case 'U':
				case 'V':
				case 'W':
				case 'X':
				case 'Y':
				case 'Z':
				case 'b':
				case 'c':
				case 'd':
				case 'e':
				case 'g':
				case 'h':
				case 'i':
				case 'j':
				case 'k':
				case 'l':
				case 'm':
				case 'p':
				case 'q':
				case 'r':
				case 's':
				case 'u':
				case 'v':
				case 'w':
				case 'x':
				case 'y':
				case 'z':
					alt16 = 16;
					break;
				case '(':
					alt16 = 11;
					break;
				case ')':
					alt16 = 12;
					break;
				case '0':
				case '1':
				case '2':
				case '3':
				case '4':
				case '5':
				case '6':
				case '7':
				case '8':
				case '9':
					alt16 = 17;
					break;
				case '\"':
					alt16 = 18;
					break;
				case '\t':
				case '\n':
				case '\r':
				case ' ':
					alt16 = 19;
					break;
				default:
					throw new NoViableAltException("", 6, 0, input, 1);
				}
			}
			finally
			{
			}
			switch (alt16) 
			{
			case 1:
				// Conditions\\BooleanConditions.g3:1:10: T__24
				{
				this.mT__24(); 
				}
				break;
			case 2:
				// Conditions\\BooleanConditions.g3:1:16: T__25
				{
				this.mT__25(); 
				}
				break;
			case 3:
				// Conditions\\BooleanConditions.g3:1:22: T__26
				{
				this.mT__26(); 
				}
				break;
			case 4:
				// Conditions\\BooleanConditions.g3:1:28: T__27
				{
				this.mT__27(); 
				}
				break;
			case 5:
				// Conditions\\BooleanConditions.g3:1:34: T__28
				{
				this.mT__28(); 
				}
				break;
			case 6:
				// Conditions\\BooleanConditions.g3:1:40: T__29
				{
				this.mT__29(); 
				}
				break;
			case 7:
				// Conditions\\BooleanConditions.g3:1:46: T__30
				{
				this.mT__30(); 
				}
				break;
			case 8:
				// Conditions\\BooleanConditions.g3:1:52: AND
				{
				this.mAND(); 
				}
				break;
			case 9:
				// Conditions\\BooleanConditions.g3:1:56: OR
				{
				this.mOR(); 
				}
				break;
			case 10:
				// Conditions\\BooleanConditions.g3:1:59: NOT
				{
				this.mNOT(); 
				}
				break;
			case 11:
				// Conditions\\BooleanConditions.g3:1:63: OPENPAR
				{
				this.mOPENPAR(); 
				}
				break;
			case 12:
				// Conditions\\BooleanConditions.g3:1:71: CLOSPAR
				{
				this.mCLOSPAR(); 
				}
				break;
			case 13:
				// Conditions\\BooleanConditions.g3:1:79: OLD
				{
				this.mOLD(); 
				}
				break;
			case 14:
				// Conditions\\BooleanConditions.g3:1:83: NEW
				{
				this.mNEW(); 
				}
				break;
			case 15:
				// Conditions\\BooleanConditions.g3:1:87: BOOLEAN_CONSTANT
				{
				this.mBOOLEAN_CONSTANT(); 
				}
				break;
			case 16:
				// Conditions\\BooleanConditions.g3:1:104: ATTRIBUTE
				{
				this.mATTRIBUTE(); 
				}
				break;
			case 17:
				// Conditions\\BooleanConditions.g3:1:114: NUMERIC_CONSTANT
				{
				this.mNUMERIC_CONSTANT(); 
				}
				break;
			case 18:
				// Conditions\\BooleanConditions.g3:1:131: STRING_CONSTANT
				{
				this.mSTRING_CONSTANT(); 
				}
				break;
			case 19:
				// Conditions\\BooleanConditions.g3:1:147: WS
				{
				this.mWS(); 
				}
				break;

			}

		}


		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected override void InitDFAs()
		{
			base.InitDFAs();
		}


		#region Helpers

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void MatchChar(object lexer, int c) {
			((Lexer) lexer).Match(c);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void MatchText(object lexer, object text) {
			((Lexer) lexer).Match((string) text);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static int LookAhead(object stream, int i) {
			return ((IIntStream) stream).LA(i);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void ConsumeChar(object stream) {
			((IIntStream) stream).Consume();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void RecoverFrom(object lexer, object exception) {
			((Lexer) lexer).Recover((RecognitionException) exception);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void MatchAnyChar(object lexer) {
			((Lexer) lexer).MatchAny();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SkipToken(object lexer) {
			((Lexer) lexer).Skip();
		}

		#endregion Helpers
	}

}
