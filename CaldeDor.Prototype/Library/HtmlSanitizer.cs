/*
 * Cleans HTML from a file or string against a whitelist of tags held as JSON rules and returns the
 * cleaned markup. SanitizeFile and SanitizeString parse the input with HtmlAgilityPack, wrap it in
 * an html element when none is at the top, pass that root to SanitizeNode, and strip the html tags
 * from the serialized result. SanitizeNode walks the tree recursively. It removes or re-encodes
 * comments and text according to the two flags, deletes tags that have no rule, and applies each
 * rule's removeEmpty, flatten, renameTag, renameAttributes and allowAttributes keys in that order.
 */
using HtmlAgilityPack;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;

using CaldeDor.Prototype.Utility;

namespace CaldeDor.Prototype.Library {
	public class HtmlSanitizer : IDisposable {
		private bool disposed;

		public bool RemoveComments { get; set; }
		public bool EncodeHtmlEntities { get; set; }
		/// <summary>
		/// Maps lower-case tag names to rule objects. Rule values are the strings "true" and
		/// "false", compared as text rather than as JSON booleans. A tag missing from this map is
		/// removed together with all of its content. The setter is private, but the JObject itself
		/// can still be edited, and every node reads it afresh.
		/// </summary>
		public JObject Rules { get; private set; }

		public HtmlSanitizer() {
			RemoveComments = true;
			EncodeHtmlEntities = true;
			// In the defaults, headings become p and keep only align. Wrapper tags such as body,
			// div, span, a and font are flattened so only their children remain, and table parts
			// keep layout attributes. html has an empty rule so the wrapping root survives; having
			// no allowAttributes, it loses all its attributes.
			Rules = new JObject {
				new JProperty("html", new JObject()),
				new JProperty("body", new JObject { new JProperty("flatten", "true") }),
				new JProperty("div", new JObject { new JProperty("removeEmpty", "true"), new JProperty("flatten", "true") }),
				new JProperty("h1", new JObject { new JProperty("removeEmpty", "true"), new JProperty("renameTag", "p"), new JProperty("allowAttributes", new JArray("align")) }),
				new JProperty("h2", new JObject { new JProperty("removeEmpty", "true"), new JProperty("renameTag", "p"), new JProperty("allowAttributes", new JArray("align")) }),
				new JProperty("h3", new JObject { new JProperty("removeEmpty", "true"), new JProperty("renameTag", "p"), new JProperty("allowAttributes", new JArray("align")) }),
				new JProperty("h4", new JObject { new JProperty("removeEmpty", "true"), new JProperty("renameTag", "p"), new JProperty("allowAttributes", new JArray("align")) }),
				new JProperty("h5", new JObject { new JProperty("removeEmpty", "true"), new JProperty("renameTag", "p"), new JProperty("allowAttributes", new JArray("align")) }),
				new JProperty("h6", new JObject { new JProperty("removeEmpty", "true"), new JProperty("renameTag", "p"), new JProperty("allowAttributes", new JArray("align")) }),
				new JProperty("p", new JObject { new JProperty("removeEmpty", "true"), new JProperty("allowAttributes", new JArray("align")) }),
				new JProperty("br", new JObject { new JProperty("removeEmpty", "false") }),
				new JProperty("a", new JObject { new JProperty("removeEmpty", "true"), new JProperty("flatten", "true") }),
				new JProperty("img", new JObject { new JProperty("removeEmpty", "false"), new JProperty("allowAttributes", new JArray("src", "width", "height", "hspace", "vspace")) }),
				new JProperty("span", new JObject { new JProperty("removeEmpty", "false"), new JProperty("flatten", "true") }),
				new JProperty("pre", new JObject { new JProperty("removeEmpty", "true"), new JProperty("flatten", "true") }),
				new JProperty("font", new JObject { new JProperty("removeEmpty", "true"), new JProperty("flatten", "true") }),
				new JProperty("sub", new JObject { new JProperty("removeEmpty", "true") }),
				new JProperty("sup", new JObject { new JProperty("removeEmpty", "true") }),
				new JProperty("u", new JObject { new JProperty("removeEmpty", "false") }),
				new JProperty("s", new JObject { new JProperty("removeEmpty", "false") }),
				new JProperty("strike", new JObject { new JProperty("removeEmpty", "false") }),
				new JProperty("del", new JObject { new JProperty("removeEmpty", "false") }),
				new JProperty("b", new JObject { new JProperty("removeEmpty", "true") }),
				new JProperty("strong", new JObject { new JProperty("removeEmpty", "true") }),
				new JProperty("i", new JObject { new JProperty("removeEmpty", "true") }),
				new JProperty("em", new JObject { new JProperty("removeEmpty", "true") }),
				new JProperty("table", new JObject { new JProperty("removeEmpty", "true"), new JProperty("allowAttributes", new JArray("align", "border", "width", "cellpadding", "cellspacing")) }),
				new JProperty("thead", new JObject { new JProperty("removeEmpty", "true"), new JProperty("flatten", "true") }),
				new JProperty("tbody", new JObject { new JProperty("removeEmpty", "true"), new JProperty("flatten", "true") }),
				new JProperty("tfoot", new JObject { new JProperty("removeEmpty", "true"), new JProperty("flatten", "true") }),
				new JProperty("tr", new JObject { new JProperty("removeEmpty", "true"), new JProperty("allowAttributes", new JArray("align", "valign")) }),
				new JProperty("th", new JObject { new JProperty("removeEmpty", "false"), new JProperty("allowAttributes", new JArray("rowspan", "colspan", "align", "valign")) }),
				new JProperty("td", new JObject { new JProperty("removeEmpty", "false"), new JProperty("allowAttributes", new JArray("rowspan", "colspan", "align", "valign")) })
			};
		}
		~HtmlSanitizer() {
			Dispose(false);
		}
		public void Dispose() {
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		public void Dispose(bool disposing) {
			if (!disposed) {
				disposed = true;
			}
		}
		/// <summary>
		/// Returns an empty string for a missing file instead of throwing.
		/// </summary>
		public string SanitizeFile(string filePath, Encoding encoding) {
			if (!System.IO.File.Exists(filePath)) {
				return string.Empty;
			}

			HtmlDocument doc = new HtmlDocument();
			doc.Load(filePath, encoding);
			// When the parsed document has no top-level html element, its markup is reparsed
			// inside one, so SanitizeNode always starts from a node that has a rule.
			if (doc.DocumentNode.Element("html") == null) {
				doc.LoadHtml("<html>" + doc.DocumentNode.OuterHtml + "</html>");
			}

			SanitizeNode(doc.DocumentNode.Element("html"));

			// WriteTo includes the root's own tags, and the replacements remove them. For example,
			// "<b>x</b>" is wrapped as "<html><b>x</b></html>" and comes back as "<b>x</b>".
			return doc.DocumentNode.Element("html").WriteTo().Replace("<html>", "").Replace("</html>", "");
		}
		/// <summary>
		/// Follows the same wrap, sanitize and unwrap path as SanitizeFile, starting from a string.
		/// </summary>
		public string SanitizeString(string htmlString) {
			HtmlDocument doc = new HtmlDocument();
			doc.LoadHtml(htmlString);
			if (doc.DocumentNode.Element("html") == null) {
				doc.LoadHtml("<html>" + htmlString + "</html>");
			}

			SanitizeNode(doc.DocumentNode.Element("html"));

			return doc.DocumentNode.Element("html").WriteTo().Replace("<html>", "").Replace("</html>", "");
		}
		/// <summary>
		/// Children are sanitized before the node's own rule runs, so removeEmpty and flatten see
		/// content that has already been cleaned.
		/// </summary>
		private void SanitizeNode(HtmlNode node) {
			if (node.NodeType == HtmlNodeType.Comment) {
				if (RemoveComments) {
					node.Remove();
				}
				return;
			} else if (node.NodeType == HtmlNodeType.Text) {
				if (EncodeHtmlEntities) {
					// Decoding first turns existing entities back into plain characters before
					// Misc.HtmlEntityEncode runs. The new node then replaces the original in its
					// parent.
					HtmlNode textNode = HtmlNode.CreateNode(Misc.HtmlEntityEncode(WebUtility.HtmlDecode(node.InnerText)));
					node.ParentNode.ReplaceChild(textNode, node);
				}
				return;
			}

			// Lower-casing before the lookup makes rule matching case-insensitive and also
			// rewrites the tag name in the output.
			node.Name = node.Name.ToLowerInvariant();

			// A tag without a rule is dropped with its whole subtree, text included; it is not
			// unwrapped.
			JObject rule = Rules[node.Name] as JObject;
			if (rule == null) {
				node.Remove();
				return;
			}

			// The loop runs backwards because the recursive call may remove or replace the child
			// at i. With three children, removing index 2 leaves indices 0 and 1 pointing at the
			// same nodes.
			for (int i = node.ChildNodes.Count - 1; i >= 0; i--) {
				SanitizeNode(node.ChildNodes[i]);
			}

			if (rule["removeEmpty"] != null && rule["removeEmpty"].ToString() == "true") {
				// After cleaning, a node counts as empty when it has no children or only
				// whitespace markup. For example, a p whose only child was an unlisted script is
				// dropped, while <p><br></p> is kept because "<br>" is not whitespace.
				if (!node.HasChildNodes || string.IsNullOrWhiteSpace(node.InnerHtml)) {
					node.Remove();
					return;
				}
			}

			// Flattening moves each child in front of the node within its parent and then removes
			// the node, so the children take its place. Rename and attribute rules never apply to
			// a flattened tag.
			if (rule["flatten"] != null && rule["flatten"].ToString() == "true") {
				foreach (HtmlNode childNode in node.ChildNodes) {
					node.ParentNode.InsertBefore(childNode, node);
				}

				node.Remove();
				return;
			}

			// The new name is not looked up again, so an h1 renamed to p keeps the h1 rule's
			// attribute list.
			if (rule["renameTag"] != null && rule["renameTag"].ToString() != string.Empty) {
				node.Name = rule["renameTag"].ToString();
			}

			// renameAttributes is an object mapping old names to new names, and only attributes
			// with a non-empty value are moved. None of the default rules carries this key. A new
			// name must also appear in allowAttributes, or the next step removes it.
			if (rule["renameAttributes"] != null && (rule["renameAttributes"] as JObject).Count > 0) {
				foreach (JToken token in rule["renameAttributes"]) {
					JProperty renameAttribute = (JProperty)token;

					if (node.GetAttributeValue(renameAttribute.Name, "") != string.Empty) {
						node.SetAttributeValue(renameAttribute.Value.ToString(), node.GetAttributeValue(renameAttribute.Name, ""));
						node.Attributes[renameAttribute.Name].Remove();
					}
				}
			}

			// Attribute names are lower-cased and compared with JToken equality against the allow
			// list, walking backwards so removals keep lower indices valid. A missing or empty
			// list clears every attribute.
			if (rule["allowAttributes"] != null && (rule["allowAttributes"] as JArray).Count > 0) {
				for (int i = node.Attributes.Count - 1; i >= 0; i--) {
					if (!rule["allowAttributes"].Contains(node.Attributes[i].Name.ToLowerInvariant(), new JTokenEqualityComparer())) {
						node.Attributes[i].Remove();
					}
				}
			} else {
				node.Attributes.RemoveAll();
			}
		}
	}
}
