/*
 * Builds design-system source text with tab indentation that is written at the start of each line
 * only when text arrives, and lists the design system's color token names as preview colors with
 * empty referrer lists.
 */
using System.Collections.Generic;
using System.Text;


namespace LanviRa.Utils
{
	using LanviRa.Utils.Preview;

	public partial class StyleObject
	{
		public partial class DesignSystemStyleObject : InternalStyleObject
		{
			private class Source
			{
				int tabs;
				bool newline;
				readonly StringBuilder sb;
				string Tabs;

				public void Indent()
				{
					tabs++;
					Tabs = new string('\t', tabs);
				}

				public void Outdent()
				{
					tabs--;
					Tabs = new string('\t', tabs);
				}

				public void Append(string text)
				{
					// Tabs are written only when text follows a line break, so blank lines carry
					// no trailing indentation.
					if (newline)
					{
						sb.Append(Tabs);
						newline = false;
					}
					sb.Append(text);
				}

				public void AppendLine()
				{
					// Repeated calls collapse into a single line break, so this cannot produce
					// empty lines.
					if (!newline)
						sb.AppendLine();
					newline = true;
				}

				public string Text
				{
					get { return sb.ToString(); }
				}

				public Source()
				{
					sb = new System.Text.StringBuilder();
					Tabs = string.Empty;
					newline = true;
				}
			}

			public IEnumerable<PreviewColor> Colors
			{
				get
				{
					foreach (string name in DesignSystem.DesignTokens.GetTokensNames("colors"))
					{
						yield return new PreviewColor(name) { ReferrerClasses = new List<ReferrerClass>() };
					};
				}
			}
		}

		public delegate void BaseObjectChanged();
	}
}
