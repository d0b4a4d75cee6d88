/*
 * Writes rule statements and parameter lists as text into the shared Source buffer inherited from
 * SourceBase. Each emitted line is indented with Tabs and ended with NewLine. ParameterDefinition
 * pairs a variable with an in, out or in-out usage, and Parm renders each one as a prefix followed
 * by the variable's name.
 */
using System.Collections.Generic;

namespace LanviRa.Utils
{
    public class Rules : SourceBase
    {
		/// <summary>
		/// Maps a usage to its text prefix. Any value outside the three enum members throws
		/// ArgumentOutOfRangeException.
		/// </summary>
		public static string ParameterUsageToString(ParameterUsage usage)
		{
			switch (usage)
			{
				case ParameterUsage.IN:
					return "in:";
				case ParameterUsage.OUT:
					return "out:";
				case ParameterUsage.INOUT:
					return "inout:";
				default:
					throw new System.ArgumentOutOfRangeException("usage", "ParameterUsageToString");
			}
		}
		/// <summary>
		/// For example, Rule("x") writes the tabs, then "x;", then a line break.
		/// </summary>
		public void Rule(string rule)
		{
			Tabs();
			Source.Append(rule);
			Source.Append(";");
			NewLine();
		}
		/// <summary>
		/// Copies the list into an array for the params overload, so a null list fails at ToArray.
		/// </summary>
		public void Parm(List<ParameterDefinition> parameters)
		{
			Parm(parameters.ToArray());
		}

		public void Parm(params ParameterDefinition[] parameters)
		{
			// A null array writes nothing, not even a newline. An empty array writes "parm();".
			if (parameters != null)
			{
				Tabs();
				Source.Append("parm(");
				if (parameters.Length == 0)
				{
					Source.Append(");");
				}
				else
				{
					ParameterDefinition first = parameters[0];
					for (int i = 0; i < parameters.Length; i++)
					{
						ParameterDefinition p = parameters[i];
						// Only the first element gets no leading comma. For example, IN a and OUT
						// b yield "parm( in:a, out:b);".
						if (p != first)
						{
							Source.Append(",");
						}
						Source.Append(" ");

						// A usage value outside these cases adds no prefix, whereas
						// ParameterUsageToString throws for it.
						switch (p.Usage)
						{
							case ParameterUsage.IN:
								Source.Append("in:");
								break;
							case ParameterUsage.OUT:
								Source.Append("out:");
								break;
							case ParameterUsage.INOUT:
								Source.Append("inout:");
								break;
						}


						Source.Append(p.Name);
					}
					Source.Append(");");
				}
				NewLine();
			}
		}
		public enum ParameterUsage
		{
			IN,
			OUT,
			INOUT
		}
		public class ParameterDefinition
		{
			// Parameter Variable
			private VariableDefinition m_Variable;
			public VariableDefinition Variable
			{
				get
				{
					return m_Variable;
				}
				private set
				{
					m_Variable = value;
				}
			}
			public string Name
			{
				get
				{
					// Name is read through Variable, so a null variable given to the constructor
					// only fails when Name is read.
					return Variable.Name;
				}
			}

			// Parameter's usage IN, OUT, IN-OUT
			private ParameterUsage m_Usage;
			public ParameterUsage Usage
			{
				get
				{
					return m_Usage;
				}
				private set
				{
					m_Usage = value;
				}
			}


			public ParameterDefinition(VariableDefinition var, ParameterUsage usage)
			{
				Variable = var;
				Usage = usage;
			}

		}
	}
}
