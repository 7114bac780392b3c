using System.Net;
using System.Text;
using Android.Graphics;
using Android.Text;
using Android.Text.Style;
using HtmlAgilityPack;
using JavaObject = Java.Lang.Object;

namespace MySites.Android.Utils.Html
{
	internal static partial class HtmlToSpansConverter
	{
		private partial class HtmlToSpannedConverter
		{
			/// <summary>
			/// Writes one node, with its children, into the builder. Unknown elements write their
			/// children only; comments and style sheets write nothing. The name of the embedded video
			/// element is vkvideo (attributes title and thumbnail).
			/// </summary>
			void ParseNode(HtmlNode node)
			{
				if (node.NodeType != HtmlNodeType.Text || !string.IsNullOrWhiteSpace(node.InnerText))
				{
					_lastParsedNode = node;
				}

				switch (node.NodeType)
				{
					case HtmlNodeType.Comment:
						return;
					case HtmlNodeType.Text:
						HandleText(((HtmlTextNode)node).Text);
						return;
				}

				switch (node.Name)
				{
					case "a":
						ParseAnchor(node);
						break;
					case "div":
						ParseDiv(node);
						break;
					case "img":
						StartImg(node);
						break;
					case "iframe":
						ParseIframe(node);
						break;
					case "script":
						ParseScript(node);
						break;
					case "vkvideo":
						ParseVkVideo(node);
						break;
					case "style":
						break;
					case "br":
						HandleBr();
						break;
					case "p":
						HandleP();
						ParseChildNodes(node.ChildNodes);
						HandleP();
						break;
					case "b":
					case "strong":
						ParseStyled(node, new Bold(), new StyleSpan(TypefaceStyle.Bold));
						break;
					case "i":
					case "em":
					case "cite":
					case "dfn":
						ParseStyled(node, new Italic(), new StyleSpan(TypefaceStyle.Italic));
						break;
					case "u":
						ParseStyled(node, new Underline(), new UnderlineSpan());
						break;
					case "big":
						ParseStyled(node, new Big(), new RelativeSizeSpan(1.25f));
						break;
					case "small":
						ParseStyled(node, new Small(), new RelativeSizeSpan(0.8f));
						break;
					case "tt":
						ParseStyled(node, new Monospace(), new TypefaceSpan("monospace"));
						break;
					case "sup":
						ParseStyled(node, new Super(), new SuperscriptSpan());
						break;
					case "sub":
						ParseStyled(node, new Sub(), new SubscriptSpan());
						break;
					case "font":
						ParseFont(node);
						break;
					case "blockquote":
						HandleP();
						Start(new Blockquote());
						ParseChildNodes(node.ChildNodes);
						HandleP();
						End(typeof(Blockquote), new CustomQuoteSpan(Constants.QuoteSpanColor, 8));
						break;
					case "h1":
					case "h2":
					case "h3":
					case "h4":
					case "h5":
					case "h6":
						HandleP();
						Start(new Header(node.Name[1] - '1'));
						ParseChildNodes(node.ChildNodes);
						HandleP();
						EndHeader();
						break;
					default:
						ParseChildNodes(node.ChildNodes);
						break;
				}
			}

			void ParseStyled(HtmlNode node, JavaObject mark, JavaObject span)
			{
				Start(mark);
				ParseChildNodes(node.ChildNodes);
				End(mark.GetType(), span);
			}

			/// <summary>
			/// A colour the browser would accept (#rrggbb or a name) colours the text; a face sets the
			/// font family.
			/// </summary>
			void ParseFont(HtmlNode node)
			{
				var start = _spannableStringBuilder.Length();
				ParseChildNodes(node.ChildNodes);
				var end = _spannableStringBuilder.Length();
				if (end == start)
				{
					return;
				}

				var color = node.GetAttributeValue("color", null);
				if (!string.IsNullOrWhiteSpace(color))
				{
					try
					{
						var parsed = System.Drawing.ColorTranslator.FromHtml(color.Trim());
						_spannableStringBuilder.SetSpan(new ForegroundColorSpan(new Color(parsed.R, parsed.G, parsed.B, 255).ToArgb()), start, end, SpanTypes.ExclusiveExclusive);
					}
					catch (System.Exception)
					{
						// An unknown colour leaves the text as it is.
					}
				}

				var face = node.GetAttributeValue("face", null);
				if (!string.IsNullOrWhiteSpace(face))
				{
					_spannableStringBuilder.SetSpan(new TypefaceSpan(face), start, end, SpanTypes.ExclusiveExclusive);
				}
			}

			/// <summary>
			/// Entities are decoded, and each run of spaces, tabs and line breaks becomes one space,
			/// none at the start of a line; "a \n  b" gives "a b".
			/// </summary>
			void HandleText(string text)
			{
				var sb = new StringBuilder();
				foreach (var c in WebUtility.HtmlDecode(text))
				{
					if (c == ' ' || c == '\n' || c == '\r' || c == '\t')
					{
						var length = _spannableStringBuilder.Length();
						var previous = sb.Length > 0 ? sb[sb.Length - 1] : length > 0 ? _spannableStringBuilder.CharAt(length - 1) : '\n';
						if (previous != ' ' && previous != '\n')
						{
							sb.Append(' ');
						}
					}
					else
					{
						sb.Append(c);
					}
				}

				_spannableStringBuilder.Append(sb.ToString());
			}
		}
	}
}
