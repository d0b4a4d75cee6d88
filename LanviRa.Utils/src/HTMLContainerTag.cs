/*
 * Models an element that owns an ordered list of child elements, and renders, searches and prunes
 * that subtree. To render, the inherited startHTMLTag writes the unterminated opening tag, and
 * GetInnerTagsHTML closes it, renders each child recursively and appends the closing tag. Lookups
 * work in several ways: breadth-first by tag name, a post-order walk for type matches, depth-first
 * by control name, and upward through Parent links. AddChild only appends to the list, so a
 * child's Parent comes from its own constructor argument.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace LanviRa.Utils
{
	public class HTMLContainerTag : HTMLTag
	{
		private List<HTMLTag> m_ChildTags = new List<HTMLTag>();

		public IEnumerable<HTMLTag> ChildTags { get { return m_ChildTags; } }

		public int ChildCount { get { return m_ChildTags.Count; } }

		public T AddChild<T>(T Child)
		where T : HTMLTag
		{
			m_ChildTags.Add(Child);
			return Child;
		}

		public void RemoveChild(HTMLTag Child)
		{
			m_ChildTags.Remove(Child);
		}

		public void RemoveChild(int pos)
		{
			m_ChildTags.RemoveAt(pos);
		}

		/// <summary>
		/// Collects the empty containers first, because removing from m_ChildTags while enumerating
		/// it would throw InvalidOperationException. Each level is checked before its children are
		/// pruned, so a container that empties only after recursion survives. For example, in
		/// div&gt;span(empty), the div has one child and stays, and the span is removed afterwards,
		/// leaving an empty div.
		/// </summary>
		public void RemoveParentsWithoutChildren()
		{
			List<HTMLTag> TagsToRemove = new List<HTMLTag>();
			foreach (HTMLTag Child in ChildTags)
			{
				if (Child is HTMLContainerTag)
				{
					if (((HTMLContainerTag)(Child)).ChildCount == 0)
					{
						TagsToRemove.Add(Child);
					}
				}
			}
			foreach (HTMLTag Child in TagsToRemove)
			{
				m_ChildTags.Remove(Child);
			}
			foreach (HTMLTag Child in ChildTags)
			{
				if (Child is HTMLContainerTag)
				{
					((HTMLContainerTag)(Child)).RemoveParentsWithoutChildren();
				}
			}
		}

		public override void Clear()
		{
			m_ChildTags.Clear();
			base.Clear();
		}

		public HTMLTag FirstChild
		{
			get { return ChildCount > 0 ? m_ChildTags[0] : null; }
		}

		public HTMLTag GetFirstNodeTag(string tag)
		{
			return GetFirstNodeTag(tag, this);
		}

		/// <summary>
		/// Breadth-first, so the shallowest match wins; WebForm itself is never compared, only its
		/// descendants are.
		/// </summary>
		public static HTMLTag GetFirstNodeTag(string tag, HTMLContainerTag WebForm)
		{
			Queue<HTMLContainerTag> todo = new Queue<HTMLContainerTag>();
			todo.Enqueue(WebForm);
			while (todo.Count > 0)
			{
				foreach (var child in todo.Dequeue().ChildTags)
				{
					if (child.tag == tag)
					{
						return child;
					}
					if (child is HTMLContainerTag)
					{
						todo.Enqueue((HTMLContainerTag)child);
					}
				}
			}
			return null;
		}

		public HTMLContainerTag(string LayoutTagName, string HTMLTagName, HTMLContainerTag Parent)
			: base(LayoutTagName, HTMLTagName, Parent)
		{
		}

		public override void GetHTML(ref System.Text.StringBuilder sb)
		{
			startHTMLTag(ref sb);
			GetInnerTagsHTML(ref sb);
		}

		/// <summary>
		/// Expects the opening tag to have been written without its "&gt;". The closing tag uses
		/// tag even when tag_override changed the opening name.
		/// </summary>
		internal void GetInnerTagsHTML(ref System.Text.StringBuilder sb)
		{
			sb.Append(">");
			foreach (HTMLTag child in ChildTags)
			{
				child.GetHTML(ref sb);
			}
			sb.Append("</");
			sb.Append(tag);
			sb.Append(">");
		}

		public override IEnumerable<string> ControlNames()
		{
			foreach (string ControlName in base.ControlNames())
			{
				yield return ControlName;
			}
			foreach (HTMLTag child in ChildTags)
			{
				foreach (string ControlName in child.ControlNames())
				{
					yield return ControlName;
				}
			};
		}

		public IEnumerable<HTMLTag> Tree()
		{
			return Tree(this);
		}

		/// <summary>
		/// Post-order: each node is yielded after all of its descendants, so the root comes last.
		/// </summary>
		public IEnumerable<HTMLTag> Tree(HTMLTag tag)
		{
			if (tag is HTMLContainerTag)
			{
				foreach (HTMLTag childtag in ((HTMLContainerTag)(tag)).ChildTags)
				{
					foreach (HTMLTag node in Tree(childtag))
					{
						yield return node;
					}
				}
			}
			yield return tag;
		}

		public IEnumerable<HTMLTag> FindControlsByType(HTMLTag ControlType)
		{
			foreach (HTMLTag tag in Tree())
			{
				// Exact runtime type equality, so instances of subclasses of ControlType's type
				// are not matched.
				if (tag.GetType() == ControlType.GetType())
				{
					yield return tag;
				}
			}
		}

		public HTMLTag FindControlType(HTMLTag HTMLTag)
		{
			foreach (HTMLTag tag in FindControlsByType(HTMLTag))
			{
				return tag;
			}
			return null;
		}

		/// <summary>
		/// Depth-first: tests this node, then each child, and descends into a container child only
		/// when the child itself does not match.
		/// </summary>
		public HTMLTag FindByControlName(string ControlName)
		{
			if (HasControlName(ControlName))
			{
				return this;
			}
			foreach (HTMLTag node in ChildTags)
			{
				if (node.HasControlName(ControlName))
				{
					return node;
				}
				else if (node is HTMLContainerTag)
				{
					HTMLTag tag = ((HTMLContainerTag)(node)).FindByControlName(ControlName);
					if (tag != null)
					{
						return tag;
					}
				}
			}
			return null;
		}

		public HTMLContainerTag GetCloserParentByTagName(string tagName)
		{
			// Starts at Parent, so the element itself is never returned even if its tag matches.
			HTMLContainerTag CurrentParent = Parent;
			while (CurrentParent != null)
			{
				if (CurrentParent.tag == tagName)
				{
					return CurrentParent;
				}
				else
				{
					CurrentParent = CurrentParent.Parent;
				}
			}
			return null;
		}
	}

}
