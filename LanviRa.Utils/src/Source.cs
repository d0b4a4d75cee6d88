/*
 * Builds program text statement by statement into the inherited Source buffer, writing Tabs()
 * before and NewLine() after each statement. Block openers (If, DoWhile, ForEach, Sub, New,
 * DoCase, ForIn) write their keyword and then call Indent. Middle and closing keywords call
 * Outdent first, so callers must pair them in order, such as If, Else, Endif or DoCase, Case,
 * EndCase. Call and Method both format "name(args)" through callpgm. Multi-line string values are
 * split into one "=" statement followed by "+=" statements.
 */
using System;
using System.Collections.Generic;
using Jalnora.Architecture.Common.Objects;

using Jalnora.Common.Properties;

using Jalnora.Common.Framework.Commands;

using Jalnora.Architecture.Common;
using Jalnora.Common.Framework;
using Jalnora.Architecture.Common.Services;
using Jalnora.Genexus.Common;
using System.Linq;

using Jalnora.Architecture.Language.Parser;
using Jalnora.MsBuild.Common;
using Jalnora.Common.Diagnostics;

namespace LanviRa.Utils
{
    public class Source:SourceBase
	{
        /// <summary>
        /// Passed by the Call overloads that take no arguments; callpgm writes "()" for an empty
        /// array.
        /// </summary>
        private static string[] EmptyParameters = new string[0];

        /// <summary>
        /// Passed by Method(target, programName) when no arguments are given.
        /// </summary>
        public static readonly string[] EmptyParameterList = new string[0];

        private enum MessageType
        {
            Warning = 0,
            Error = 1
        }

        // Public region methods

        #region Public Methods

        public void Command(string command)
        {
            Command(command, null);
        }

        /// <summary>
        /// The comment is appended after " //" on the same line only when it is neither null nor
        /// empty; otherwise the bare command is written.
        /// </summary>
        public void Command(string command, string comment)
        {
            Tabs();

            Source.Append(command);
            if (!string.IsNullOrEmpty(comment))
            {
                Source.Append(" //");
                Source.Append(comment);
            }

            NewLine();
        }

        public void AssignStringConstant(VariableDefinition var, string Constant)
        {
            string[] lines;
            int i;

            Tabs();
            Source.Append(var.Name);
            Source.Append(" = \"");

            // Each character of Environment.NewLine is a separate separator, so "\r\n" splits into
            // an empty piece, which is dropped. Blank lines inside the constant are dropped too.
            // For example, "ab\r\ncd" gives ["ab","cd"].
            lines = Constant.Split(Environment.NewLine.ToCharArray())
                .Where(x => !string.IsNullOrEmpty(x)).ToArray(); //remove any empty entries

            // With no lines (empty constant), only the closing quote follows, producing `name =
            // ""`.
            if (lines.Length > 0)
            {
                Source.Append(lines[0]);

                // Each further line closes the previous literal and starts a `name += "..."`
                // statement. For example, ["ab","cd"] writes `x = "ab"` followed by `x += "cd"`.
                // The text is inserted without escaping.
                for (i = 1; i < lines.Length; i++)
                {
                    Source.Append("\"");
                    NewLine();
                    Source.Append(var.Name);
                    Source.Append(" += \"");
                    Source.Append(lines[i]);
                }
            }

            Source.Append("\"");
            NewLine(); 
        }

        public void AssignVariable(VariableDefinition var, string expression)
        {
            AssignVariable(var.Name, expression);
        }

        public void AssignVariable(string variable, string expression)
        {
            Tabs();

            Source.Append(variable);
            Source.Append(" = ");
            Source.Append(expression);

            NewLine();
        }

        public void AssignStringWithNewlinesToVariable(VariableDefinition var, string expression)
        {
            AssignStringWithNewlinesToVariable(var.Name, expression);
        }

        public void AssignStringWithNewlinesToVariable(string variable, string expression)
        {
            string op;

            op = " = ";

            // The first line is written with " = " and every later line with " += ", so the pieces
            // are concatenated in order. An empty expression yields no lines and writes nothing.
            foreach( string lin in GetStatementLines(expression).Select(x => Tools.DelimitText(x)))
            {
                Tabs();
                Source.Append(variable);
                Source.Append(op);

                op = " += ";

                Source.Append(lin);
                NewLine();
            }
        }

        /// <summary>
		/// get a statement and return the lines of code contained
        /// </summary>
        /// <param name="statement">the statement</param>
		/// <returns>
		/// one line at a time
		/// </returns>
        public IEnumerable<string> GetStatementLines(string statement)
        {
            // Filtering out empty entries guarantees every line has at least one character, which
            // the indexing below relies on. The split runs lazily, on first enumeration.
            string[] lines = statement.Split(Environment.NewLine.ToCharArray())
                .Where(x => !string.IsNullOrEmpty(x)).ToArray(); //remove any empty entries
            int last = lines.Length - 1;
            int j;

            for (j = 0; j < lines.Length; j++)
            {
                // A trailing space is added only when neither this line's end nor the next line's
                // start is whitespace, so concatenated lines keep a word break. For example,
                // "a\r\nb" yields "a " and "b ".
                if (Char.IsWhiteSpace(lines[j][lines[j].Length - 1]))
                {
                    yield return lines[j];
                }
                else if (j < last && Char.IsWhiteSpace(lines[j + 1][0]))
                {
                    yield return lines[j];
                }
                else
                {
                    yield return lines[j] + " ";
                }
            }
        }
		
        /// <summary>
        /// Writes `Control.property = expression`. The expression is emitted verbatim.
        /// </summary>
        public void AssignControlProperty(string ControlName, string property, string expression)
        {
            Tabs();

            Source.Append(ControlName);
            Source.Append(".");
            Source.Append(property);
            Source.Append(" = ");
            Source.Append(expression);

            NewLine();
        }

        public void AssignVariableProperty(VariableDefinition var, string property, string expression)
        {
            AssignVariableProperty(var.Name, property, expression);
        }

        /// <summary>
        /// Writes `variable.property = expression` as a single statement.
        /// </summary>
        public void AssignVariableProperty(string variable, string property, string expression)
        {
            Tabs();

            Source.Append(variable);
            Source.Append(".");
            Source.Append(property);
            Source.Append(" = ");
            Source.Append(expression);

            NewLine();
        }

        public void VariableMethod(VariableDefinition var, string method)
        {
            VariableMethod(var.Name, method);
        }

        /// <summary>
        /// The method text must include its own parentheses and arguments, because it is appended
        /// as given.
        /// </summary>
        public void VariableMethod(string variable, string method)
        {
            Tabs();

            Source.Append(variable);
            Source.Append(".");
            Source.Append(method);

            NewLine();
        }

        public void Commit()
        {
            Command("commit");
        }

        public void Rollback()
        {
            Command("rollback");
        }

        public void Comment(string comment)
        {
            Tabs();

            Source.Append("// ");
            Source.Append(comment);

            NewLine();
        }

        /// <summary>
        /// Opens a loop block. Every DoWhile must be closed by EndDo to restore indentation.
        /// </summary>
        public void DoWhile(string condition)
        {
			Command("do while " + condition);
            Indent();
        }

        public void EndDo()
        {
            Outdent();
            Command("enddo");
        }

        public void If(string condition)
        {
            Command("if " + condition);
            Indent();
        }

        /// <summary>
        /// Outdents so "else" aligns with its "if", then indents again for the else body.
        /// </summary>
        public void Else()
        {
            Outdent();
            Command("else");
            Indent();
        }

        public void Endif()
        {
            Outdent();
            Command("endif");
        }

        /// <summary>
        /// The subroutine name is wrapped in double quotes, matching the form written by Sub.
        /// </summary>
        public void DoSub(string subname)
        {
			Command("do \"" + subname + "\"");
        }

        public void Sub(string subroutine)
        {
			// Writes a blank line first, so each subroutine is separated from the preceding code.
			NewLine(); //leave an empty line
			Command("sub \"" + subroutine + "\"");
			Indent();
        }

        /// <summary>
        /// Indents twice so each Case can outdent one level for its label and indent again for its
        /// body. At level n, "do case" sits at n, "case" at n+1, the body at n+2, and EndCase
        /// returns to n.
        /// </summary>
        public void DoCase()
        {
            Command("do case");
            Indent();
            Indent();
        }

        public void Case(string condition)
        {
            // Relies on the double Indent from DoCase. Calling Case outside a DoCase unbalances
            // indentation.
            Outdent();
            Command("case " + condition);
            Indent();
        }

        // Version for a Case with comment
        public void Case(string condition, string comment)
        {
            Outdent();
            Command("case " + condition, comment);
            Indent();
        }

        public void Otherwise()
        {
            Outdent();
            Command("otherwise");
            Indent();
        }

        public void EndCase()
        {
            // Undoes both levels added by DoCase before writing "endcase" at the level of "do
            // case".
            Outdent();
            Outdent();
            Command("endcase");
        }

        public void Exit()
        {
            Command("exit");
        }

        public void Return()
        {
            Command("return");
        }

        /// <summary>
        /// Every Call overload funnels into Call(string, string[]), which writes one indented
        /// statement.
        /// </summary>
        public void Call(ObjectDefinition od)
        {
			Call(od.QualifiedName, EmptyParameters);
		}

        public void Call(ObjectDefinition od, string []parameters)
        {
			Call(od.QualifiedName, parameters);
        }

        public void Call(QualifiedName qName)
        {
            Call(qName, EmptyParameters);
        }

        public void Call(QualifiedName qName, string[] parameters)
        {
            Call(qName.ToString(), parameters);
        }

        public void Call(string programName)
        {
            Call(programName, EmptyParameters);
        }

        public void Call(string programName, List<string> parameters)
        {
			// The list is copied to an array so the array overload can be used.
			Call(programName, parameters.ToArray());
		}

		public void Call(string programName, string[] parameters)
        {
			Tabs();
			
			callpgm(programName, parameters);
			
			NewLine();
		}

        public void Method(FieldDefinition target, ObjectDefinition od)
        {
            Method(target, od.QualifiedName.ToString());
        }

        public void Method(FieldDefinition target, string programName)
        {
            Method(target.Name, programName, EmptyParameterList);
        }

        public void Method(FieldDefinition target, string programName, string[] parameters)
        {
            Method(target.Name, programName, parameters);
        }

        public void Method(FieldDefinition target, ObjectDefinition od, string[] parameters)
        {
            Method(target, od.QualifiedName, parameters);
        }

        public void Method(FieldDefinition target, QualifiedName qName, string[] parameters)
        {
            Method(target.Name, qName.ToString(), parameters);
        }

        /// <summary>
        /// Writes `target = program(args)`. For example, Method("&amp;r", "P", {"&amp;a"}) gives
        /// `&amp;r = P(&amp;a)`.
        /// </summary>
        public void Method(string target, string programName, string[] parameters)
        {
			Tabs();
			
            Source.Append(target);
            Source.Append(" = ");
			
			callpgm(programName, parameters);

            NewLine();
        }

        /// <summary>
        /// A null or empty array produces "()". Otherwise arguments are joined with ", ", so
        /// {"&amp;a","&amp;b"} yields "P(&amp;a, &amp;b)".
        /// </summary>
        private void callpgm(string programName, string[] parameters)
        {
            Source.Append(programName);

            Source.Append("(");
            if (parameters != null && ! (parameters.Length == 0))
            {
                Source.Append(string.Join(", ", parameters ));
            }
            Source.Append(")");
        }

        public void EndSub()
        {
            Outdent();
            Command("endsub");
        }

        public void ForEach()
        {
            Command("for each");
            Indent();
        }

        /// <summary>
        /// The level text is appended after "for each" without validation.
        /// </summary>
        public void ForEach(string trnLevel)
        {
            Command("for each " + trnLevel );
            Indent();
        }

        /// <summary>
        /// Writes "when none" one level out, inside the open ForEach, and then indents its body.
        /// </summary>
        public void WhenNone()
        {
            Outdent();
            Command("when none");
            Indent();
        }

        /// <summary>
        /// The comment is written after "endfor" through Command's trailing-comment form.
        /// </summary>
        public void EndForEach(string comment)
        {
            Outdent();
            Command("endfor", comment);
        }

        public void EndForEach()
        {
            Outdent();
            Command("endfor");
        }
	
		public void ForIn(VariableDefinition item, string collection)
        {
            ForIn(item.Name, collection);
        }

        public void ForIn(string item, string collection)
        {
			// For example, ForIn("&i", "&list") writes "for &i in &list" and then indents.
			Command(string.Format("for {0} in {1}", item, collection));
            Indent();
        }

        public void EndForIn()
        {
            Outdent();
            Command("endfor");
        }

        public void New()
        {
            Command("new");
            Indent();
        }


        public void New(string comment)
        {
            // The comment is placed inside the command string itself instead of using Command's
            // comment parameter.
            Command("new // " + comment);
            Indent();
        }

        /// <summary>
        /// Must follow New and precede EndNew so the indentation stays balanced.
        /// </summary>
        public void WhenDuplicate()
        {
            Outdent();
            Command("when duplicate");
            Indent();
        }

        public void EndNew()
        {
            Outdent();
            Command("endnew");
        }

        public void StatusMessage(string msg, string[] parameters)
        {
            int i;

            Tabs();

            Source.Append("msg(");
            // Without parameters this writes `msg('text', status)`. With parameters it writes
            // `msg( format( 'text', p1, p2), status)`. The message text is not escaped.
            if (parameters == null || parameters.Length == 0)
            {
                Source.Append("'");
                Source.Append(msg);
                Source.Append("'");
            }
            else
            {
                Source.Append(" format( '");
                Source.Append(msg);
                Source.Append("'");
                for (i = 0; i < parameters.Length; i++)
                {
                    Source.Append(", ");
                    Source.Append(parameters[i]);
                }
                Source.Append(")");
            }
            Source.Append(", status)");

            NewLine(); 
        }

        public void SQLStatement(VariableDefinition var)
        {
            Tabs();

            // Wraps the variable name in "[!" and "!]" inside the SQL statement.
            Source.Append("SQL [!");
            Source.Append(var.Name);
            Source.Append("!]");

            NewLine(); 
        }

        public void Java(string javaStatement)
        {
            UserCode("Java", javaStatement);
        }

        public void CSharp(string csharpStatement)
        {
            UserCode("CSharp", csharpStatement);
        }

        /// <summary>
        /// Writes the language keyword, a space and the code on one line, with the code unchanged.
        /// </summary>
        private void UserCode(string languaje, string code)
        {
            Tabs();

            Source.Append(languaje);
            Source.Append(" ");
            Source.Append(code);

            NewLine(); 
        }



        #endregion
    }
}
