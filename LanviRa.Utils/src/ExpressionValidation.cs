/*
 * Checks expression text such as assignments and conditions against a knowledge-base model with
 * ParserManager. The public Valid* methods pick the ParserType and forward to an IsValid overload.
 * That overload builds a ParserInfo from either a code document or a KBObject, validates the text
 * and, on failure, copies the parser's output into the caller's messages. The List<string> path
 * flattens those messages into text with error codes and positions. The nested BaseCodeDocument
 * and VariablesProvider let a caller supply a KBObject's variables as the context a code document
 * exposes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Language;
using Jalnora.Architecture.Language.Parser;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Location;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Parts;

namespace LanviRa.Utils
{
	public static class ExpressionValidation
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool ValidAssignment(string assignment, KBObject kbObject, List<string> messages)
		{
			// Unlike the other entry points, this one takes the model from Context.Model rather
			// than from a parameter. It returns messages as plain strings through the private
			// overload.
			return ExpressionValidation.IsValid(Context.Model, ParserType.VariableAssignment, assignment, kbObject, messages);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool ValidCondition(KBModel model, string condition, KBObject kbObject, OutputMessages messages)
		{
			return ExpressionValidation.IsValid(model, ParserType.Condition, condition, kbObject, messages);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool ValidCondition(KBModel model, string condition, ICodeDocument codeDocument, OutputMessages messages)
		{
			return ExpressionValidation.IsValid(model, ParserType.Condition, condition, codeDocument, messages);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool ValidConditions(KBModel model, string condition, KBObject kbObject, OutputMessages messages)
		{
			return ExpressionValidation.IsValid(model, ParserType.Conditions, condition, kbObject, messages);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool ValidConditions(KBModel model, string condition, ICodeDocument codeDocument, OutputMessages messages)
		{
			return ExpressionValidation.IsValid(model, ParserType.Conditions, condition, codeDocument, messages);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool IsValid(KBModel model, ParserType expressionType, string expression, ICodeDocument codeDocument, OutputMessages messages)
		{
			ParserManager parserManager = new ParserManager();
			// The code document is attached to the parser info alongside the model, so validation
			// is done against a document rather than a KBObject.
			if (parserManager.Validate(new ParserInfo(model, expressionType)
			{
				CodeDocument = codeDocument
			}, expression))
			{
				return true;
			}
			// Output is copied only on failure; messages produced by a successful validation are
			// dropped.
			messages.AddRange(parserManager.Output);
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool IsValid(KBModel model, ParserType expressionType, string expression, KBObject kbObject, OutputMessages messages)
		{
			ParserManager parserManager = new ParserManager();
			// The parser info here is built from kbObject alone, so the object determines the
			// context the expression is checked in.
			if (parserManager.Validate(new ParserInfo(kbObject, expressionType), expression))
			{
				return true;
			}
			messages.AddRange(parserManager.Output);
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static bool IsValid(KBModel model, ParserType expressionType, string expression, KBObject kbObject, List<string> messages)
		{
			OutputMessages outputMessages = new OutputMessages();
			bool result = ExpressionValidation.IsValid(model, expressionType, expression, kbObject, outputMessages);
			foreach (BaseMessage baseMessage in outputMessages)
			{
				if (baseMessage is OutputError)
				{
					OutputError outputError = (OutputError)baseMessage;
					string text = string.Concat(new object[]
					{
						outputError.ErrorCode,
						": ",
						baseMessage.Text
					});
					if (outputError.Position is SourceCodePosition)
					{
						SourceCodePosition sourceCodePosition = (SourceCodePosition)outputError.Position;
						text += string.Format(" at line {0}, position {1}", sourceCodePosition.Line, sourceCodePosition.Char);
					}
					messages.Add(text);
				}
				else
				{
					// Messages that are not OutputError keep only their text, with no code or
					// position.
					messages.Add(baseMessage.Text);
				}
			}
			return result;
		}

		public class BaseCodeDocument : ICodeDocument
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			public BaseCodeDocument(ExpressionValidation.VariablesProvider variablesProvider)
			{
				// The part type is fixed to SourcePart's type GUID, whatever object the variables
				// provider wraps.
				this.m_PartType = typeof(SourcePart).GUID;
				this.m_variablesProvider = variablesProvider;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public T GetInfoProvider<T>() where T : class, ICodeDocumentInfoProvider
			{
				// Only IVariablesProvider requests are answered; any other provider type yields
				// null.
				if (typeof(T) == typeof(IVariablesProvider))
				{
					return this.m_variablesProvider as T;
				}
				return default(T);
			}

			public KBModel Model
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					return this.m_variablesProvider.KBObject.Model;
				}
			}

			public Guid ObjectType
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					return this.m_variablesProvider.KBObject.Type;
				}
			}

			public Guid PartType
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					return this.m_PartType;
				}
			}

			public ParserInfo ParserInfo
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					// This document has no ParserInfo of its own; reading the property always
					// throws.
					throw new NotSupportedException();
				}
			}

			public KBObject KBObject
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					return this.m_variablesProvider.KBObject;
				}
			}

			private ExpressionValidation.VariablesProvider m_variablesProvider;

			private readonly Guid m_PartType;
		}

		public class VariablesProvider : IVariablesProvider, ICodeDocumentInfoProvider
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			public VariablesProvider(KBModel model) : this(KBObjectUtils.New(model, ObjClass.Procedure))
			{
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public VariablesProvider(KBObject kbobject)
			{
				this.KBObject = kbobject;
				// Variable lookups and newly made Variable instances are bound to this part of the
				// wrapped object.
				this.m_variablesPart = kbobject.Parts.Get<VariablesPart>();
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public virtual Variable GetVariable(string name)
			{
				// Names match case-insensitively under the invariant culture. When no name
				// matches, a new Variable with the requested name on this part is returned, so the
				// result is never null.
				Variable variable = this.Variables.FirstOrDefault((Variable x) => string.Equals(x.Name, name, StringComparison.InvariantCultureIgnoreCase));
				if (variable == null)
				{
					variable = new Variable(name, this.m_variablesPart);
				}
				return variable;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public virtual Variable GetVariable(int id)
			{
				return new Variable(this.m_variablesPart);
			}

			public IEnumerable<Variable> Variables
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					return this.m_variablesPart.Variables;
				}
			}

			public readonly KBObject KBObject;

			protected readonly VariablesPart m_variablesPart;
		}
	}
}
