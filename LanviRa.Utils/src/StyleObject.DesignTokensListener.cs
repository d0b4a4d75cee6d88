/*
 * Sorts the property lists found during an ANTLR walk of a design-tokens parse tree into buckets
 * keyed by option conditions, then returns one token group from a bucket chosen by its conditions.
 * The listener always has a current bucket. Entering a conditional token group saves that bucket
 * on a stack and starts a new one, which inherits the outer conditions and adds the group's own
 * name/value pairs. Exiting the group records the new bucket and restores the outer one. Leaving
 * the whole document records the top-level bucket, so GetTokenSet gives meaningful results only
 * after the walk has finished.
 */
using System.Collections.Generic;
using System.Linq;
using Antlr4.Runtime;
using Antlr4.Runtime.Misc;
using Antlr4.Runtime.Tree;
using Jalnora.Common.Diagnostics;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Udm.Framework;
using Genexus.Design.Grammars;
namespace LanviRa.Utils
{
    public partial class StyleObject
    {

        public partial class DesignSystemStyleObject : InternalStyleObject
        {
            /// <summary>
            /// One bucket: the conditions that select it and, for each token group kind, the
            /// children of its property list. A field stays null when that group does not appear in
            /// the bucket's scope.
            /// </summary>
            private class TokenValues
            {
                /// <summary>
                /// Holds the conditions of every enclosing conditional group, outermost first. The
                /// list is empty for the top-level bucket.
                /// </summary>
                public List<DesignTokensListenerImpl.Option> OptionConditions;
                /// <summary>
                /// Each list is the raw children of a PropertyList node, which means every child
                /// parse-tree node, terminals included.
                /// </summary>
                public IList<IParseTree> Colors;
                public IList<IParseTree> Fonts;
                public IList<IParseTree> FontSizes;
                public IList<IParseTree> Spacing;
                public IList<IParseTree> Borders;
                public IList<IParseTree> Shadows;
                public IList<IParseTree> Radius;
                public IList<IParseTree> MediaQueries;
                public IList<IParseTree> Times;
                public IList<IParseTree> Opacity;
                public IList<IParseTree> Zindex;
                public IList<IParseTree> TimingFunction;
                public TokenValues()
                {
                    OptionConditions = new List<DesignTokensListenerImpl.Option>();
                }
            }

            private partial class DesignTokensListener : DesignTokensListenerImpl
            {
                /// <summary>
                /// Buckets are added in exit order: inner conditional groups come before their
                /// parents, and the top-level bucket comes last.
                /// </summary>
                public List<TokenValues> TokenSets;

                private readonly Stack<TokenValues> tokenSetStack;
                /// <summary>
                /// Declared as object, but every assignment stores a TokenValues, and the casts
                /// below rely on that.
                /// </summary>
                private object currentTokenSet;

                public DesignTokensListener()
                {
                    currentTokenSet = new TokenValues();
                    tokenSetStack = new Stack<TokenValues>();
                    TokenSets = new List<TokenValues>();
                }

                /// <summary>
                /// Options are compared by name and value text only, so two separate Option
                /// instances with the same text count as equal.
                /// </summary>
                private bool EqualOptions(Option left, Option right)
                {
                    return left.Name == right.Name && left.Value == right.Value;
                }

                /// <summary>
                /// For example, conditions [(theme, dark)] select the bucket whose conditions are
                /// exactly that one pair. The method returns null when no bucket matches, when the
                /// key is not one of the names listed below, or when the group was absent from that
                /// bucket. Keys are case-sensitive.
                /// </summary>
                public IList<IParseTree> GetTokenSet(List<Option> conditions, string tokenSet)
                {
                    TokenValues appropriateTokenSet = null;
                    foreach (TokenValues item in TokenSets)
                    {
                        // The equal count plus containment in both directions makes the match
                        // ignore order. Duplicates are not counted separately, so [a, a, b] and
                        // [a, b, b] also match.
                        if (item.OptionConditions.Count == conditions.Count &&
                            item.OptionConditions.All(x => conditions.Find(y => EqualOptions(x, y)) != null)
                            && conditions.All(x => item.OptionConditions.Find(y => EqualOptions(x, y)) != null))
                        {
                            appropriateTokenSet = item;
                            // The first match wins, so if two groups carry the same conditions,
                            // the one that exited earlier is returned.
                            break;
                        }
                    }

                    if (appropriateTokenSet == null) return null;

                    switch (tokenSet)
                    {
                        case "colors":
                            return appropriateTokenSet.Colors;
                        case "fonts":
                            return appropriateTokenSet.Fonts;
                        case "fontSizes":
                            return appropriateTokenSet.FontSizes;
                        case "spacing":
                            return appropriateTokenSet.Spacing;
                        case "borders":
                            return appropriateTokenSet.Borders;
                        case "shadows":
                            return appropriateTokenSet.Shadows;
                        case "radius":
                            return appropriateTokenSet.Radius;
                        case "mediaqueries":
                            return appropriateTokenSet.MediaQueries;
                        case "times":
                            return appropriateTokenSet.Times;
                        case "opacity":
                            return appropriateTokenSet.Opacity;
                        case "zindex":
                            return appropriateTokenSet.Zindex;
                        case "timingfunction":
                            return appropriateTokenSet.TimingFunction;
                        default:
                            return null;
                    }

                }

                public override void EnterConditional_tokengroup([NotNull] DesignTokensParser.Conditional_tokengroupContext context)
                {
                    base.EnterConditional_tokengroup(context);
                    // The outer bucket is saved here so that the matching exit can restore it as
                    // the current one.
                    tokenSetStack.Push((TokenValues)currentTokenSet);
                    // The outer conditions are copied, not shared, so adding this group's pairs
                    // never changes the outer bucket's list.
                    var newTokenSets = new TokenValues()
                    {
                        OptionConditions = new List<Option>((currentTokenSet as TokenValues).OptionConditions)
                    };
                    // Names and identifiers are paired by index, and the loop is bounded by the
                    // identifier count, so each identifier i needs a parm_name at index i.
                    for (var i = 0; i < context.condition().Identifier().Length; i++)
                    {
                        var option = new Option
                        {
                            Name = context.condition().parm_name()[i].GetText(),
                            Value = context.condition().Identifier()[i].GetText()
                        };
                        newTokenSets.OptionConditions.Add(option);
                    }

                    currentTokenSet = newTokenSets;
                }

                public override void ExitConditional_tokengroup([NotNull] DesignTokensParser.Conditional_tokengroupContext context)
                {
                    // The bucket is recorded on exit, after every property list inside the group
                    // has already been assigned to it.
                    TokenSets.Add((TokenValues)currentTokenSet);

                    // Popping relies on strict Enter/Exit pairing from the walker, so nested
                    // groups unwind in the reverse of the order they were entered.
                    currentTokenSet = tokenSetStack.Pop();
                    base.ExitConditional_tokengroup(context);
                }

                public override void ExitPropertyList([NotNull] DesignTokensParser.PropertyListContext context)
                {
                    base.ExitPropertyList(context);

                    // The group kind comes from the parent rule, and a property list under any
                    // other parent is ignored. If the same kind appears twice in one scope, the
                    // later list replaces the earlier one.
                    if (context.Parent is DesignTokensParser.ColorgroupContext)
                    {
                        (currentTokenSet as TokenValues).Colors = context.children;
                    }
                    else if (context.Parent is DesignTokensParser.FontgroupContext)
                    {
                        (currentTokenSet as TokenValues).Fonts = context.children;
                    }
                    else if (context.Parent is DesignTokensParser.FontsizegroupContext)
                    {
                        (currentTokenSet as TokenValues).FontSizes = context.children;
                    }
                    else if (context.Parent is DesignTokensParser.SpacinggroupContext)
                    {
                        (currentTokenSet as TokenValues).Spacing = context.children;
                    }
                    else if (context.Parent is DesignTokensParser.BordergroupContext)
                    {
                        (currentTokenSet as TokenValues).Borders = context.children;
                    }
                    else if (context.Parent is DesignTokensParser.ShadowgroupContext)
                    {
                        (currentTokenSet as TokenValues).Shadows = context.children;
                    }
                    else if (context.Parent is DesignTokensParser.RadiusgroupContext)
                    {
                        (currentTokenSet as TokenValues).Radius = context.children;
                    }
                    else if (context.Parent is DesignTokensParser.MediagroupContext)
                    {
                        (currentTokenSet as TokenValues).MediaQueries = context.children;
                    }
                    else if (context.Parent is DesignTokensParser.TimegroupContext)
                    {
                        (currentTokenSet as TokenValues).Times = context.children;
                    }
                    else if (context.Parent is DesignTokensParser.OpacitygroupContext)
                    {
                        (currentTokenSet as TokenValues).Opacity = context.children;
                    }
                    else if (context.Parent is DesignTokensParser.ZgroupContext)
                    {
                        (currentTokenSet as TokenValues).Zindex = context.children;
                    }
                    else if (context.Parent is DesignTokensParser.TimingfunctionContext)
                    {
                        (currentTokenSet as TokenValues).TimingFunction = context.children;
                    }
                }

                public override void ExitDesigntokens([NotNull] DesignTokensParser.DesigntokensContext context)
                {
                    base.ExitDesigntokens(context);
                    // The top-level, unconditioned bucket is added last. Its condition list is
                    // empty, so a lookup with an empty condition list finds it.
                    TokenSets.Add((TokenValues)currentTokenSet);
                    // Resetting gives the next walk a fresh unconditioned bucket. TokenSets is not
                    // cleared, so a second walk with the same listener appends after the first
                    // walk's buckets.
                    currentTokenSet = new TokenValues();
                }
            }
        }
    }
}
