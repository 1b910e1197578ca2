/*
 * Lets callers open a tag on a StringBuilder in one call, getting back a TagWriter that closes it
 * when disposed.
 */
using System.Collections.Generic;
using System.Text;

namespace Assets.Code.Debug.WebServer {
	public static class StringBuilderExtentions {
		public static TagWriter WithTag(this StringBuilder builder, string tag, Dictionary<string, string> attributes = null) {
			return new TagWriter(builder, tag, attributes);
		}
	}
}
