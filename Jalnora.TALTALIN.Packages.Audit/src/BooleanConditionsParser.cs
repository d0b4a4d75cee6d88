namespace Jalnora.TALTALIN.Packages.Audit
{
	using Antlr.Runtime;
	using Antlr.Runtime.Tree;

	/// <summary>
	/// Parser of the audit conditions, over the tokens of BooleanConditionsLexer. Grammar and trees:
	///
	///   startProg : (condition ';')+ EOF                 -> ^(COND condition+)
	///   condition : andCond (OR^ andCond)*
	///   andCond   : notCond (AND^ notCond)*
	///   notCond   : NOT^ notCond | primary
	///   primary   : '('^ condition ')'                   (the ')' is kept as the second child)
	///             | operand compOp^ operand              (compOp: = &lt;&gt; &lt; &lt;= &gt; &gt;=)
	///             | attribute                            -> ^(C_ISTRUE attribute)
	///   operand   : attribute
	///             | NUMERIC_CONSTANT                     -> ^(V_NUM NUMERIC_CONSTANT)
	///             | STRING_CONSTANT                      -> ^(V_STRING STRING_CONSTANT)
	///             | BOOLEAN_CONSTANT                     -> ^(V_BOOLEAN BOOLEAN_CONSTANT)
	///   attribute : ATTRIBUTE                            -> ^(A_ATT ATTRIBUTE)
	///             | OLD '(' ATTRIBUTE ')'                -> ^(A_OLD ATTRIBUTE)
	///             | NEW '(' ATTRIBUTE ')'                -> ^(A_NEW ATTRIBUTE)
	///
	/// Precedence is the one of SQL (NOT, then AND, then OR) and the parentheses stay in the tree,
	/// because AuditDBMS.GetConvertedCondition writes the tree out as it is. A syntax error is
	/// counted in NumberOfSyntaxErrors; parsing stops at the first one that cannot be recovered,
	/// and the tree keeps the conditions completed before it.
	/// </summary>
	public class BooleanConditionsParser : Parser
	{
		internal static readonly string[] tokenNames = new string[] {
			"<invalid>", "<EOR>", "<DOWN>", "<UP>", "AND", "ATTRIBUTE", "A_ATT", "A_NEW", "A_OLD", "BOOLEAN_CONSTANT",
			"CLOSPAR", "COND", "C_ISTRUE", "NEW", "NOT", "NUMERIC_CONSTANT", "OLD", "OPENPAR", "OR", "STRING_CONSTANT",
			"V_BOOLEAN", "V_NUM", "V_STRING", "WS", "';'", "'<'", "'<='", "'<>'", "'='", "'>'", "'>='"
		};

		private readonly ITreeAdaptor adaptor = new CommonTreeAdaptor();

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public BooleanConditionsParser(ITokenStream input)
			: base(input, new RecognizerSharedState())
		{
		}

		public override string[] TokenNames { get { return tokenNames; } }

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public AstParserRuleReturnScope<CommonTree, IToken> startProg()
		{
			AstParserRuleReturnScope<CommonTree, IToken> retval = new AstParserRuleReturnScope<CommonTree, IToken>();
			// The root is always a COND node, so callers can walk its children (one per condition).
			retval.Tree = (CommonTree)adaptor.Create(BooleanConditionsLexer.COND, "COND");
			try
			{
				do
				{
					CommonTree cond = condition();
					Match(input, BooleanConditionsLexer.T__24, null);
					adaptor.AddChild(retval.Tree, cond);
				}
				while (input.LA(1) != BooleanConditionsLexer.EOF);
			}
			catch (RecognitionException re)
			{
				ReportError(re);
			}
			return retval;
		}

		private CommonTree condition()
		{
			CommonTree left = andCond();
			while (input.LA(1) == BooleanConditionsLexer.OR)
			{
				left = Binary(left, andCond);
			}
			return left;
		}

		private CommonTree andCond()
		{
			CommonTree left = notCond();
			while (input.LA(1) == BooleanConditionsLexer.AND)
			{
				left = Binary(left, notCond);
			}
			return left;
		}

		private CommonTree notCond()
		{
			if (input.LA(1) == BooleanConditionsLexer.NOT)
			{
				CommonTree not = ConsumeNode();
				adaptor.AddChild(not, notCond());
				return not;
			}
			return primary();
		}

		private CommonTree primary()
		{
			if (input.LA(1) == BooleanConditionsLexer.OPENPAR)
			{
				CommonTree par = ConsumeNode();
				adaptor.AddChild(par, condition());
				adaptor.AddChild(par, adaptor.Create((IToken)Match(input, BooleanConditionsLexer.CLOSPAR, null)));
				return par;
			}

			CommonTree left = operand();
			switch (input.LA(1))
			{
				case BooleanConditionsLexer.T__25:
				case BooleanConditionsLexer.T__26:
				case BooleanConditionsLexer.T__27:
				case BooleanConditionsLexer.T__28:
				case BooleanConditionsLexer.T__29:
				case BooleanConditionsLexer.T__30:
					return Binary(left, operand);
			}

			// An attribute alone is a boolean attribute that must be true; a constant alone is no condition.
			if (left.Type != BooleanConditionsLexer.A_ATT && left.Type != BooleanConditionsLexer.A_OLD && left.Type != BooleanConditionsLexer.A_NEW)
				throw new NoViableAltException("", 1, 0, input);
			return Imaginary(BooleanConditionsLexer.C_ISTRUE, "C_ISTRUE", left);
		}

		private CommonTree operand()
		{
			switch (input.LA(1))
			{
				case BooleanConditionsLexer.ATTRIBUTE:
					return Imaginary(BooleanConditionsLexer.A_ATT, "A_ATT", ConsumeNode());
				case BooleanConditionsLexer.OLD:
				case BooleanConditionsLexer.NEW:
					bool old = input.LA(1) == BooleanConditionsLexer.OLD;
					input.Consume();
					Match(input, BooleanConditionsLexer.OPENPAR, null);
					CommonTree att = (CommonTree)adaptor.Create((IToken)Match(input, BooleanConditionsLexer.ATTRIBUTE, null));
					Match(input, BooleanConditionsLexer.CLOSPAR, null);
					return old ? Imaginary(BooleanConditionsLexer.A_OLD, "A_OLD", att) : Imaginary(BooleanConditionsLexer.A_NEW, "A_NEW", att);
				case BooleanConditionsLexer.NUMERIC_CONSTANT:
					return Imaginary(BooleanConditionsLexer.V_NUM, "V_NUM", ConsumeNode());
				case BooleanConditionsLexer.STRING_CONSTANT:
					return Imaginary(BooleanConditionsLexer.V_STRING, "V_STRING", ConsumeNode());
				case BooleanConditionsLexer.BOOLEAN_CONSTANT:
					return Imaginary(BooleanConditionsLexer.V_BOOLEAN, "V_BOOLEAN", ConsumeNode());
			}
			throw new NoViableAltException("", 2, 0, input);
		}

		// Makes the current token (an operator) the root over left and the tree the rule gives next.
		private CommonTree Binary(CommonTree left, System.Func<CommonTree> right)
		{
			CommonTree op = ConsumeNode();
			adaptor.AddChild(op, left);
			adaptor.AddChild(op, right());
			return op;
		}

		private CommonTree Imaginary(int type, string text, CommonTree child)
		{
			CommonTree node = (CommonTree)adaptor.Create(type, text);
			adaptor.AddChild(node, child);
			return node;
		}

		private CommonTree ConsumeNode()
		{
			CommonTree node = (CommonTree)adaptor.Create(input.LT(1));
			input.Consume();
			return node;
		}
	}
}
